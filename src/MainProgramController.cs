/*
 * Boots the app from Awake: it records the platform suffix, instantiates the persistent manager
 * objects once per process, and starts a deferred network and version check. Every frame, Update
 * watches the global decoded flag. When a scan succeeds, it stops scanning, plays feedback, and
 * starts at most one download, chosen from the global download fields in priority order. Update
 * also handles the Android back key with a two-press exit. The version check stores the net
 * version number under a PlayerPrefs key, so it runs only until one online launch has stored it.
 */
using GarlaLia;
using System.Collections;
using System.Collections.Generic;
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Vuforia;

public class MainProgramController : MonoBehaviour {
    [SerializeField]
    private GameObject _skyManagerObj;

    [SerializeField]
    private GameObject _otherObj;

    [SerializeField]
    private GameObject _uiMainObj;

    [SerializeField]
    private GameObject _xluaManagerObj;

    private static MainProgramController instance;

    /// <summary>
    /// True when the next back press should warn rather than quit. A press clears it, and CoolDelay
    /// restores it 1.5 seconds later.
    /// </summary>
    private bool sendNativeCool = true;

    public static MainProgramController Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
        InitApp();
    }

    private void InitApp()
    {
        GloabalDataManager.platform_info = "_android";

        Debug.LogFormat("我的maya 在ANDROID平台");

        InitSkyManager();

        StartCoroutine(ChectNetState());
    }

    private IEnumerator ChectNetState()
    {
        //defer call
        yield return Yielders.GetWaitForSconds(0.1f);
        // When offline, GetNetWorkState shows its error page and the check ends without setting
        // the key, so the check runs again on the next launch.
        if (ToolSingleManager.GetNetWorkState())
        {
            // Once the key exists the check never repeats, even if a newer version is published
            // later.
            if (PlayerPrefs.HasKey("firstloading"))
            {
                yield break;
            }
            // Must run before ReturnVersionChect, because it fills GloabalDataManager.versionInfo,
            // which the comparison reads.
            int netVersionIndex = ReturnNetVersionIndex();
            //是不是一样的版本
            if (!ReturnVersionChect())
            {
                TTUIPage.ShowPage<UpVersionTipPage>();
            }
            PlayerPrefs.SetInt("firstloading", netVersionIndex);
        }
    }

    /// <summary>
    /// 获取目前的版本号
    /// </summary>
    /// <returns></returns>
    public int ReturnNetVersionIndex()
    {
        GloabalDataManager.versionInfo = new VersionInfo(GloabalDataManager.version_net_url);
        // Drops the dots to form an integer, so version "1.2.3" becomes 123. int.Parse throws if
        // any non-digit is left.
        string versionStr = GloabalDataManager.versionInfo.version.Replace(".", string.Empty);
        return int.Parse(versionStr);
    }

    private bool ReturnVersionChect()
    {
        if (GloabalDataManager.versionInfo != null)
        {
            string localVersion = UnityEngine.Application.version;
            string netVersion = GloabalDataManager.versionInfo.version;

            // System.Version compares component by component, so 1.10 counts as newer than 1.9.
            // Both strings must parse as versions, or the constructor throws.
            if (new System.Version(localVersion) >= new System.Version(netVersion))
            {
                return true;
            }

            return false;
        }
        // With no version info fetched, the app counts as current and no prompt is shown.
        return true;
    }

    private void Update()
    {
        StatrDownLoading();

        NativeForAndroidBackParentPanel();
    }

    private bool NativeForAndroidBackParentPanel()
    {
        //执行返回逻辑
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            // The first press shows the toast and opens a 1.5 second window; a second press inside
            // that window quits.
            if (sendNativeCool)
            {
                sendNativeCool = false;
                ToolSingleManager.SendMessageToNativeToast("再按一次退出程序", 5);
                Invoke("CoolDelay", 1.5f);
            }
            else
            {
                Application.Quit();
            }

            return true;
        }

        return true;
    }

    private void CoolDelay()
    {
        sendNativeCool = true;
    }

    private void StatrDownLoading()
    {
        // IsDecodsuccesse is raised elsewhere when a scan decodes. StopScanning clears it at once,
        // so each decode starts one download.
        if (GloabalDataManager.IsDecodsuccesse)
        {
            StopScanning();

            // Priority order is asset bundle info, then the 4D web URL, then the Lua URL info; the
            // first one that is set wins.
            if (GloabalDataManager.baseDownloadingInfo != null)
            {
                DownLoadManager.Instance.DownLoadAssetBundleV2(GloabalDataManager.baseDownloadingInfo);

            }
            else if (GloabalDataManager.dealOrginalUrl != string.Empty)
            {
                DownLoadManager.Instance.DownLoad4Dweb();
            }

            else if (GloabalDataManager._urlLuaInfo != null)
            {
                DownLoadManager.Instance.DownLoadForLua(GloabalDataManager._urlLuaInfo);
            }
            else
            {
                // If no download target is set after a decode, the resource error page is shown.
                ToolSingleManager.ServerResourceError();
                return;
            }
        }
    }

    public void StopScanning()
    {
        // Clearing the flag first keeps the next Update from starting the same download again.
        GloabalDataManager.IsDecodsuccesse = false;
        TTUIPage.ClosePage<ScanLineTipPage>();
        ARManager.Instance.AbortDecodeQR();

        SoundsManager.Instance.qr_code.Play();
        ToolSingleManager.ShockReminder();
    }

    private void InitSkyManager()
    {
        // The sky, other, UI and xLua objects survive scene loads, so when this scene loads again
        // only the UI is reinitialised.
        if (!GloabalDataManager.isInstancedSky)
        {
            GameObject obj = Instantiate(_skyManagerObj);

            DontDestroyOnLoad(obj);

            GameObject objOther = Instantiate(_otherObj);

            DontDestroyOnLoad(objOther);

            GloabalDataManager.isInstancedSky = true;


            GameObject _uiMainObj_gameObject = Instantiate(_uiMainObj);

            _uiMainObj_gameObject.name = "@UIMain";

            DontDestroyOnLoad(_uiMainObj_gameObject);


            GameObject _xluaManagerObj_gameObject = Instantiate(_xluaManagerObj);

            _xluaManagerObj_gameObject.name = "@XluaManager";

            DontDestroyOnLoad(_xluaManagerObj_gameObject);
        }
        else
        {
            AppUIManager.Instance.InitUIShow();
        }
    }
}
