/*
 * Holds app-wide static state shared by the scan, download and UI code. It includes flags raised
 * when a code is decoded, the pending download targets, version info, cached objects and counters.
 * MainProgramController reads IsDecodsuccesse and the three download fields every frame to choose
 * a download path. The file also defines Yielders, which keeps one reusable end-of-frame wait
 * object, and UrlLuaInfo, a holder for a URL head.
 */
using System.Collections.Generic;
using UnityEngine;

public class GloabalDataManager
{
    /// <summary>
    /// A non-empty value sends a decoded scan down the DownLoad4Dweb path in
    /// MainProgramController.StatrDownLoading. An empty value means there is no such request.
    /// </summary>
    public static string dealOrginalUrl = string.Empty;
    //modelUUIDd
    public static string modelUUId = string.Empty;
    //是不是第一次成功获取到QrCode
    public static bool IsDecodsuccesse = false;

    public static bool isCatchQrImagOrTargetImg = false;

    public static readonly float modle_ScaleSize = 4.0f;
    public static string platform_info;
    //默认建议显示
    public static MelroliaEmnu.ModelShowType _modeShowType = MelroliaEmnu.ModelShowType.IdentificationDisplay;
    public static MelroliaEmnu.UIStateView uiStateViewType = MelroliaEmnu.UIStateView.VuforiaARView;
    public static ValroviaModelType valroviaModelType = ValroviaModelType.Cultural_Relic;
    public static Dictionary<string, int> dagwWebCount = new Dictionary<string, int>();

    public static string version_net_url = "http://updates.example/AppVersion.xml";
    /// <summary>
    /// Stays null until ReturnNetVersionIndex builds it from version_net_url. ReturnVersionChect
    /// treats null as up to date.
    /// </summary>
    public static VersionInfo versionInfo = null;

    public static Dictionary<ValroviaModelType, float> _scrollViewValue = new Dictionary<ValroviaModelType, float>();

    public static bool isLoadScene = false;

    public static Dictionary<ValroviaModelType, DwebDataContain> WebDataMarkerDic = new Dictionary<ValroviaModelType, DwebDataContain>();
    /// <summary>
    /// When this is not null, it wins over dealOrginalUrl and _urlLuaInfo once a scan is decoded.
    /// </summary>
    public static BaseDownLoad baseDownloadingInfo;
    public static bool isDownLoading;
    /// <summary>
    /// Set after the persistent manager objects are first instantiated, so later scene loads only
    /// reinitialise the UI.
    /// </summary>
    public static bool isInstancedSky = false;

    public static GameObject instance_Tshrit_GO;
    public static GameObject instance_Qr_Track_GO;
    public static GameObject instance_Qr_code_GO;
    public static GameObject instance_Lua_UI_GO;

    public static FourDwebData _FourDwebData;
    public static bool isOnclickAR = false;

    public static ARUIType _arUIType;
    public static BtnInfoSeter _curSlectedBtn;

    public static Dictionary<string, int> _wwwCacheDic = new Dictionary<string, int>();
    public static UrlLuaInfo _urlLuaInfo;
}
/// <summary>
/// 一般的写法如下：
///    yield return new WaitForSecond(0.5f);
/// 在使用的协程过程中，WaitForSeconds 每次都会产生一个垃圾对象， 无形中增加了垃圾回收GC的压力，这时，我们可以在协程之外，预先声明一个yeild对象，在协程内使用它。
/// 这样在循环体内就不会出现值类型会被装箱从而产生gc。
/// </summary>
public  class Yielders
{
    public static WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

    /// <summary>
    /// Unlike endOfFrame, this creates a new WaitForSeconds on every call.
    /// </summary>
    public static WaitForSeconds GetWaitForSconds(float time)
    {
        return new WaitForSeconds(time);
    }
}
public class UrlLuaInfo
{
    public string mainUrlHead;

    public UrlLuaInfo(string headForUrl)
    {
        this.mainUrlHead = headForUrl;
    }
}
