/*
 * Holds the camera-side AR state. Awake creates one persistent copy of the image target prefab.
 * Other methods move or turn this object's own transform for loading and lost-target views, and
 * switch the shadow plane when the image target is lost or found. A name-keyed registry of
 * TrackImageListenner objects lets one listener be kept while the rest are cancelled, or lets all
 * of them re-track. RegisterQRcode stores the QR trackable handler for others to read.
 */
using System.Collections.Generic;
using DG.Tweening;
using Vuforia;
using UnityEngine;
using UnityEngine.UI;
using System.Timers;
using UnityEngine.SceneManagement;
/// <summary>
/// 高通管理器
/// 名称：高通管理器
/// 1.redis缓存的数据 的物体展示   功能：二维码加载完成,切换  管理已经加载的个体(暂时1个).
/// 2.eightpic缓存的数据 的物体展示    功能:未识别到二维码之前的切换 ,管理已加载号的个体(暂时1个)
/// 3.牵扯到其它的管理器  GloabalDataManager 获取系统字段
/// 用来切换  高通和二维码 相机
/// </summary>
public class VuforiaController : MonoBehaviour
{
    private static VuforiaController instance = null;

    [Tooltip("ARCamera_CS/Main Camera")]
    public Camera ScreenShotCamera;

    [Tooltip("Resources/melrolia/ImageTarget")]
    public GameObject vuforiaImgPrefabs;

    /// <summary>
    /// Null until the first instantiation and reset to null by DelecteARImagePrefabs, so the next
    /// InstantiateARImagePrefabs creates a fresh copy.
    /// </summary>
    GameObject insVuforiaImgPrefabs = null;

    [HideInInspector]
    public QRCodeTrackableEventHandler qrCodeTrackableEventHandler = null; //高通反馈回来的识别结果


    [SerializeField]
    private Camera _shadowCam;  //阴影相机
    [SerializeField]
    private GameObject _shadowPlane;//阴影平面


    /// <summary>
    /// ARCamera为唯一类,不允许重复继承的
    /// </summary>
    public static VuforiaController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// 缓存模式和二维码模式都会执行
    /// </summary>
    void Awake()
    {
        instance = this;
        // Runs on every Awake, but the null check means at most one copy exists per controller at
        // a time.
        InstantiateARImagePrefabs();
    }

    /// <summary>
    /// 激活
    /// </summary>
    public void Activation()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 实例化(生产唯一item预制体)
    /// </summary>
    public void InstantiateARImagePrefabs()
    {
        if (insVuforiaImgPrefabs == null)
        {
            insVuforiaImgPrefabs = Instantiate(vuforiaImgPrefabs);
            // Survives scene loads, so it goes away only through DelecteARImagePrefabs.
            DontDestroyOnLoad(insVuforiaImgPrefabs);
        }

    }
    /// <summary>
    /// 销毁
    /// </summary>
    public void DelecteARImagePrefabs()
    {
        DestroyImmediate(insVuforiaImgPrefabs);
        insVuforiaImgPrefabs = null;
    }



    /// <summary>
    ///二维码识别失败的ui展示悬停到 标靶  
    /// </summary>
    public void LoseTargetSetArCamera()
    {
        // Both tweens run side by side for 0.85 s, ending at the world origin with a 90-degree
        // pitch about X.
        transform.DOMove(Vector3.zero, 0.85f);
        transform.DORotate(new Vector3(90, 0, 0), 0.85f);
    }

    /// <summary>
    /// 丢失图片标靶
    /// </summary>
    public void LostImgTarget()
    {
        _shadowPlane.SetActive(false);
    }

    /// <summary>
    /// 重新发现图片的标靶
    /// </summary>
    public void ReFoundImgTarget()
    {
        _shadowPlane.SetActive(true);
    }

    public void DownLoadingSetCameraPos()
    {
        // Applied at once, without a tween.
        transform.eulerAngles = new Vector3(-90, 0, 0);
    }

    Dictionary<string, TrackImageListenner> trackImageListeners = new Dictionary<string, TrackImageListenner>();

    /// <summary>
    /// 自身注册在字典中
    /// </summary>
    /// <param name="listener"></param>
    public void RegistListener(TrackImageListenner listener)
    {
        // Keyed by GameObject name: a later listener with the same name is ignored and the first
        // one stays registered.
        if (trackImageListeners.ContainsKey(listener.gameObject.name))
        {
            return;
        }
        else
        {
            trackImageListeners.Add(listener.gameObject.name, listener);
        }
    }
    //管理器转发移除或发现方法
    public void SendActionListenerHide(string name)
    {
        // Cancels every listener except the one with this key; a name that is not registered
        // cancels all of them.
        foreach (var item in trackImageListeners)
        {
            if (item.Key != name)
            {
                item.Value.CancelTrackImageFunc();
            }
        }
    }
    //管理器转发移除或发现方法
    public void SendActionListenerAllShow()
    {
        foreach (var item in trackImageListeners)
        {
            // Tells every registered listener to re-track, with no exceptions.
            item.Value.ReTrackImageFunc();
        }
    }

    public void RegisterQRcode(QRCodeTrackableEventHandler value)
    {
        qrCodeTrackableEventHandler = value;
    }

    /// <summary>
    /// 设置摄像机悬停
    /// </summary>
    public void SetCamPosForLoadingDwebItem()
    {
        // Uses the same 0.85 s move to the origin as the lost-target view.
        LoseTargetSetArCamera();
    }

}
