/*
 * Drives the Kudan markerless AR scene. On wake it flags the global state as a Kudan session and
 * closes the home and navigation pages. A coroutine then waits until the tracker has a tracking
 * method, hides the loading camera and instantiates the AR model prefab. Each frame, Update
 * refreshes isStarted, shows or hides the floor target panel and snaps it to the floor pose, and
 * handles two-finger pinch scaling of that panel. RegistShadowGo must run before any pinch or
 * marker click, since ResetShadowData uses the registered plane and camera.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Kudan.AR;
using GarlaLia;
using TinyTeam.UI;
using LitJson;
// kudan 用的終極manager
public class SlamController : MonoBehaviour {

    [SerializeField]
    public KudanTracker _kudanTracker;

    [SerializeField]
    private TrackingMethodMarkerless _markerlessTracking;  //地板追蹤模式

    public Transform parent_trans; //要改變父物件的子物件
    [SerializeField]
    private Transform targetPanel;  //  question
    [SerializeField]
    private Camera _loadCamera;
    public Camera _kudanCamera;
    [HideInInspector]
    public bool isStarted; //確認kudan初始化

    public Camera _shadowCam;  //shadow相機
    public GameObject _shadowPlane; //shadow的平面

    private Camera _inShadowCam; //用來設定子物件的shadow相機
    private GameObject _inShadowPlane;//用來設定子物件的shadow平面

    private float cur_size;

    /// <summary>
    /// Set after a pinch while a model exists; the next ScalingModel call clears it and refits the
    /// shadow camera, one frame after the scale change.
    /// </summary>
    private bool _isTargetMove;
    public bool isLoseTract;

    public bool isChangAsixX;

    public Action LoseTactingHandle;

    private float bef_size = 1;

    private static SlamController instance;

    /// <summary>
    /// Previous-frame touches; the pinch delta is measured against them.
    /// </summary>
    private Touch oldTouch2;

    private Touch oldTouch1;

    public static SlamController Instance
    {
        get { return instance; }

    }


    /// <summary>
    /// Publishes the singleton and marks the global state as a loaded Kudan AR scene before closing
    /// the home and navigation pages.
    /// </summary>
    private void Awake()
    {
        instance = this;
        GloabalDataManager.isOnclickAR = false;
        GloabalDataManager._arUIType = ARUIType.KudanUI;
        GloabalDataManager.isLoadScene = true;
        TTUIPage.ClosePage<HomeView>();
        TTUIPage.ClosePage<NavigationView>();
        TTUIPage.ClosePage<NavigationTopView>();
       
    }

    // Use this for initialization
    void Start()
    {
        cur_size = 1f;
        StartCoroutine(WaitingInstanceKudan());
    }

    IEnumerator WaitingInstanceKudan()
    {
        TTUIPage.ShowPage<ARUIPageView>();
        TTUIPage.ShowPage<KudanARTxtTipPage>();
        // Checks every 0.1 s; Update refreshes isStarted, so this loop ends only once the tracker
        // reports a tracking method.
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (isStarted)
            {
                break;
            }
        }
        yield return new WaitForSeconds(0.3f);
        _loadCamera.gameObject.SetActive(false);
        TTUIPage.ClosePage<KudanARTxtTipPage>();
        InstanceObj();
    }



    void Update()
    {
        isStarted = _kudanTracker.CurrentTrackingMethod != null;
        TargetPanelChect();
        ScalingModel();
    }

    //雙指縮放地板面片
    private void ScalingModel()
    {

        //判斷是否有縮放地板
        if (_isTargetMove)
        {
            _isTargetMove = false;
            ResetShadowData();
        }

        
        if (Input.touchCount <= 1)
        {
            return;
        }
        var touch1 = Input.GetTouch(0);
        var touch2 = Input.GetTouch(1);
        // When the second finger lands, only the baseline is recorded, so the first pinch frame
        // has no distance jump.
        if (touch2.phase == TouchPhase.Began)
        {
            oldTouch2 = touch2;
            oldTouch1 = touch1;
            return;
        }
        var oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
        
        var newDistance = Vector2.Distance(touch1.position, touch2.position);
        var offset = newDistance - oldDistance;

        // Each 100 px of change in finger distance adds 1 to x and z: fingers moving from 200 to
        // 260 px apart add 0.6.
        var scaleFactor = offset / 100f;

        Vector3 localScale = targetPanel.localScale;
        Vector3 dest = new Vector3(localScale.x + scaleFactor,
                                       localScale.y,
                                       localScale.z + scaleFactor);
        // Applied only while x would stay strictly between 10 and 25; otherwise this step is
        // dropped, but the baseline below still advances.
        if (dest.x > 10 && dest.x < 25)
        {
            targetPanel.localScale = dest;
        }

        oldTouch1 = touch1;
        oldTouch2 = touch2;
     

        if(GloabalDataManager.instance_Qr_code_GO != null)
        {
            _isTargetMove = true;
        }

      
    }

    /// <summary>
    /// Shows the floor panel only while a model with a MarkerlessTransformDriver exists, markerless
    /// tracking is active and the model is inactive in the hierarchy; isLoseTract is true exactly
    /// then.
    /// </summary>
    private void TargetPanelChect()
    {
        //確認追蹤中
        if (GloabalDataManager.instance_Qr_code_GO != null && GloabalDataManager.instance_Qr_code_GO.GetComponent<MarkerlessTransformDriver>() != null)
        {
            //如果方塊在追蹤
            if (_kudanTracker.CurrentTrackingMethod == _markerlessTracking && GloabalDataManager.instance_Qr_code_GO.activeInHierarchy == false)
            {
                if (targetPanel.gameObject.activeSelf == false)
                {
                    targetPanel.gameObject.SetActive(true);
                }
                isLoseTract = true;
            }
            //如果沒有在追蹤
            else
            {
                if (targetPanel.gameObject.activeSelf == true)
                {
                    targetPanel.gameObject.SetActive(false);
                }
                isLoseTract = false;
            }
        }

        else
        {
            if (targetPanel.gameObject.activeSelf == true)
            {
                targetPanel.gameObject.SetActive(false);
            }
            isLoseTract = false;
        }

        //如果正在追蹤，微調面片的位置
        if (targetPanel.gameObject.activeSelf)
        {
            Vector3 m_position;
            Quaternion m_rotation;
            _kudanTracker.FloorPlaceGetPose(out m_position,out m_rotation);
            targetPanel.transform.position = m_position;
            // Translate works in the panel's local space, which here still has last frame's
            // rotation because the new rotation is set afterwards.
            targetPanel.transform.Translate(0f,-25f ,0f);
            targetPanel.transform.rotation = m_rotation;
        }
    }




    /// <summary>
    /// 初始化ARmodel
    /// </summary>
    private void InstanceObj()
    {
        // Loads the prefab by its Resources path and instantiates it without keeping a reference.
        Instantiate(Resources.Load("melrolia/4DwebSlam"));
    }
    /// <summary>
    /// 每次有改變地板開關以及縮放地板大小才會調用，修改光影陰影相機設定
    /// </summary>
    private void ResetShadowData()
    {
        // Needs RegistShadowGo to have run and a model with at least two levels of first children.
        _inShadowPlane.SetActive(true);
        _inShadowCam.gameObject.SetActive(true);
        var modelScale = GloabalDataManager.instance_Qr_code_GO.transform.localScale.x;
        var childScale = GloabalDataManager.instance_Qr_code_GO.transform.GetChild(0).GetChild(0).localScale.x;
        var childLocalY = GloabalDataManager.instance_Qr_code_GO.transform.GetChild(0).GetChild(0).localPosition.y;

        // Orthographic size follows model scale: a scale of 0.5 gives 60.
        _inShadowCam.orthographicSize = (modelScale * 120);
        if (isChangAsixX)
        {
            // The offset reduces to childLocalY / childScale: local Y 30 and child scale 2 give
            // 15, placed on z when isChangAsixX is set and on y otherwise.
            _inShadowCam.transform.localPosition = new Vector3(0, 0, (childLocalY / (childScale * modelScale)) * (modelScale));
        }
        else
        {
            _inShadowCam.transform.localPosition = new Vector3(0, (childLocalY / (childScale * modelScale)) * (modelScale), 0);
        }

    }

    /// <summary>
    /// 解決ui面板滑上時，快速點地板按鈕
    /// </summary>
    public void ShowInputBtn()
    {
        ARUIPageView.Instance.ResetPutBtnState();
    }

    public void EnableKudan()
    {
        _kudanTracker.gameObject.transform.localPosition = Vector3.zero;
        _kudanTracker.gameObject.SetActive(true);
    }


    public void OnDisableKudan()
    {
        
        _kudanTracker.gameObject.SetActive(false);
        DownLoadManager.Instance.DestoryInstanceGameObject();

        UnityEngine.SceneManagement.SceneManager.LoadScene("MainApp");

    }

    /// <summary>
    /// 用來註冊子物件的shadow平面以及相機資訊
    /// </summary>
    /// <param name="shadowPlane"></param>
    /// <param name="shadowCam"></param>
    public void RegistShadowGo(GameObject shadowPlane, Camera shadowCam)
    {
        _inShadowCam = shadowCam;
        _inShadowPlane = shadowPlane;
    }

    //第一部設定子物件阿,用來切換父物件
    public void SetChildTrans(Transform child)
    {
        // The model is moved under parent_trans and given layer 9 before markerless tracking is
        // switched on.
        child.parent = parent_trans;
        ToolSingleManager.SetTargetLayer(9, child.gameObject);
        RegistMarkerTracker();
    }
    //kudan中把地板追蹤滿場註冊到kudan其內
    public void RegistMarkerTracker()
    {
        _kudanTracker.ChangeTrackingMethod(_markerlessTracking);
    }

    public void MarkerlessClicked(Action clickAction)
    {

        // Acts only when a model with a MarkerlessTransformDriver exists. Toggles ArbiTrack: when
        // not tracking, it starts at the current floor pose and shows the model's first child;
        // otherwise it stops. In both cases, shadows are refit and clickAction runs.
        if (GloabalDataManager.instance_Qr_code_GO != null && GloabalDataManager.instance_Qr_code_GO.GetComponent<MarkerlessTransformDriver>() != null)
        {

            //检查是否已经在追踪。
            if (!_kudanTracker.ArbiTrackIsTracking())
            //开始arbitrack追踪。
            {
                Vector3 m_position;
                Quaternion m_rotation;

                _kudanTracker.FloorPlaceGetPose(out m_position, out m_rotation);
                _kudanTracker.ArbiTrackStart(m_position, m_rotation);
                GloabalDataManager.instance_Qr_code_GO.transform.GetChild(0).gameObject.SetActive(true);
                // Invoke finds the method by name, so renaming DelayShowModel means changing this
                // string too.
                Invoke("DelayShowModel", 0.1f);

            }
            else
            {
                _kudanTracker.ArbiTrackStop();
            }

            ResetShadowData();
            if (clickAction != null)
            {
                clickAction();
            }
        }
    }

    private void DelayShowModel()
    {
        GloabalDataManager.instance_Qr_code_GO.transform.GetChild(0).transform.localPosition = Vector3.zero;
    }
}
