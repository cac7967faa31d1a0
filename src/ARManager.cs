/*
 * Starts and stops AR as a whole by driving the QR decoder and the Vuforia controller together.
 * StartAR activates both objects and re-enables catching. It tells every registered image listener
 * to re-track and cancels any download in progress. It then reopens the camera and restarts the
 * decode thread. StopAR stops the camera and signals the decode thread to quit. Instance is
 * assigned in Awake, so it is null until this component has awakened.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
/// <summary>
/// 自组装的增强现实管理类
/// 名称  ARManager
/// 管理所有AR的功能,识别功能
/// 1.从高通进入,切换已识别到的被二维码识别的页面
/// 2.从二维码进入,切换已识别到的二维码显示页面
/// </summary>
public class ARManager : MonoBehaviour
{
    [SerializeField]
    [Tooltip("解码器")]
    ZxingQRManager zxingQRmanager;

    [Tooltip("高通控制器")]
    [SerializeField]
    VuforiaController vuforiaController;

    /// <summary>
    /// Overwritten by each Awake, so with two ARManager objects the last one to awaken wins.
    /// </summary>
    private static ARManager instance = null;

    public static ARManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// 唯一的启动方法
    /// </summary>
    public void StartAR()
    {
        zxingQRmanager.Activation();
        vuforiaController.Activation();
        ToolSingleManager.OpenQrCodeAndTargetImgCatch();

        // Reaches the controller through its static Instance rather than the serialized field, so
        // it relies on VuforiaController having awakened first.
        VuforiaController.Instance.SendActionListenerAllShow();

        GloabalDataManager.isDownLoading = false;
        DownLoadManager.Instance.DestoryInstanceGameObject();
        DownLoadManager.Instance.StopDownLoad();
        // 二维码识别失败,.返回Ar,防止二维码停止解算,
        // 所以返回AR的时候要开启二维码子线程
        VuforiaSetManager.OpenCamera();
        StartDecodeQR();
    }

    /// <summary>
    /// 暂时无启动的全部方法
    /// </summary>
    public void StopAR()
    {
        VuforiaSetManager.StopCamera();
        // Only clears the decoder's flags; the thread leaves its loop the next time it checks
        // isQuitThread, after at most one 200 ms sleep.
        AbortDecodeQR();
    }

    /// <summary>
    /// 启动二维码解算线程进行解算
    /// </summary>
	public void StartDecodeQR()
    {
        zxingQRmanager.StartDecodQRThread();
    }


    /// <summary>
    /// 关闭二维码解算
    /// </summary>
	public void AbortDecodeQR()
    {
        zxingQRmanager.AbortDecodeThread();
    }

    /// <summary>
    /// 实例化Ar物体预设
    /// </summary>
    void InstantiatARImagePrefabs()
    {
        vuforiaController.InstantiateARImagePrefabs();
    }

}
