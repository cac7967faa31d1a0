/*
 * Downloads, caches and instantiates remote content: asset bundles, Lua-related files and Vuforia
 * data sets, all stored under the app's persistent data folder. Public entry points only start
 * coroutines. One fetches the version XML once Vuforia's tracker exists. One compares a bundle's
 * entry in the cached and remote version XML before DownLoadingV2 loads it. One walks a hot-fix
 * JSON file list and hands each entry, by type, to the model, data-set or file loader. Each loader
 * reads the local copy when it exists and is not flagged for update, otherwise the network copy,
 * and writes what it downloads back to disk.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.IO;
using Vuforia;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SceneManagement;
using TinyTeam.UI;
using GarlaLia;
using MelroliaEmnu;
public class DownLoadManager : MonoBehaviour
{ 
	/// <summary>
	/// Assigned in Start, so Instance returns null for any caller that runs before this component's
	/// Start.
	/// </summary>
	private static DownLoadManager instance;
    public static DownLoadManager Instance
    {
        get { return instance; }
    }
    /// <summary>
    /// The bundle loaded most recently. LoadingNetModel unloads the previous one with Unload(false)
    /// before replacing it, which keeps objects already instantiated from it alive; StopDownLoad
    /// unloads it as well.
    /// </summary>
    private AssetBundle mab;
    /// <summary>
    /// The instantiated 4Dweb prefab; while it is non-null, Downloading4Dweb creates nothing new.
    /// </summary>
    private GameObject dWeb_starter;
	private string local_url = PathHelper.AppLocTestBundlePath ();   
    /// <summary>
    /// Base URL for the version XML and for bundles loaded through ChectResUpdateState and
    /// DownLoadingV2.
    /// </summary>
    private string net_url = PathHelper.AppHttpSelfResPath();
    /// <summary>
    /// Base URL for the hot-fix JSON manifests and every file they list, laid out as
    /// directory/name.
    /// </summary>
    private string baseHotFixUrl = PathHelper.AppHotFixedPath();
    private ModelDataLoader modelDataLoader;
    /// <summary>
    /// Reset at the start of each DownloadUpdateFileJson run and set only by
    /// DownLoadDataSetForVuforia when its dat or xml download fails. When it is set, the new
    /// manifest is not written. An existing local manifest was already deleted earlier in the same
    /// run, so the next run treats every entry as new.
    /// </summary>
    private bool dataSetDownloadFailed;
	void Start () 
	{
	    instance = this;
        // Downloading4Dweb reads this mode to choose between loading the SLAM scene and
        // instantiating the 4Dweb prefab in the current scene.
        GloabalDataManager._modeShowType = ModelShowType.IdentificationDisplay;
    }
    void OnDestroy()
    {
        // Stops every coroutine and releases the bundle, so no download keeps writing to shared
        // state after this component is gone.
        StopDownLoad();
    }

    /// <summary>
    /// Polls at the end of each frame until Vuforia's TrackerManager exists. It then fetches the
    /// version XML only when no local copy exists, and reads the data set settings afterwards.
    /// </summary>
    IEnumerator WaitingVuforiaStart()
    {
        while (true)
        {
            yield return Yielders.endOfFrame;
            if (TrackerManager.Instance != null)
            {
                break;
            }
        }
        string fileName = "VersionMD5_android.xml";
        string xmlUrl = net_url + fileName;
        string locPath = Application.persistentDataPath + "/VersionMD5_android.xml";
        FileInfo locFile = new FileInfo(locPath);
        if (!locFile.Exists) {
            // The time-based query value makes successive request URLs differ, so the server copy
            // is requested again instead of a cached response.
            WWW xml_w = new WWW(xmlUrl + "?v=" + DateTime.Now.ToString("yyyymmddhhmmss"));
            yield return xml_w;
            // The saved XML becomes the local baseline that ChectResUpdateState later compares
            // against.
            ToolSingleManager.WriteFileToLocalPath(Application.persistentDataPath, "file", fileName, xml_w);
        }

        SaveDataSetting.ReadXmlDataSet();

    }
    public void StartInitDownLoad()
    {
        // Entry point for the startup sequence; the coroutine itself waits until Vuforia is ready.
        StartCoroutine(WaitingVuforiaStart());
    }
    #region 各类加载方式
    //加载lua
    public void DownLoadForLua(UrlLuaInfo info)
    {
        // Started by name so that StopAllCoroutines in StopDownLoad can end it; the string
        // overload passes only the single info argument.
        StartCoroutine("DownloadUpdateFileJson", info);
    }
    //加载unity资源
    public void DownLoadAssetBundleV2(BaseDownLoad downInfo) {
		// Delegates combine with +=, so this server-error report and the flag handler that
		// ChectResUpdateState adds later both run, in that order, when DownLoadingV2 reports a
		// failure.
		downInfo.FailDownloadCallback += () => {
			ToolSingleManager.ServerResourceError ();
		};
        StartCoroutine("ChectResUpdateState", downInfo);
    }
	public void DownLoad4Dweb()
	{
		// The 4Dweb load starts only when the network state check returns true; otherwise the call
		// does nothing.
		if (ToolSingleManager.GetNetWorkState ()) {
			Downloading4Dweb ();
		}
    }

    #endregion
    /// <summary>
    /// Keeps the loader so StopDownLoad can tell it to stop its 4Dweb loading.
    /// </summary>
    public void RegistDwebLoadingManager(ModelDataLoader controller) {
        modelDataLoader = controller;
    }
    private void StopLoadingDweb() {
        if (modelDataLoader != null) {
            modelDataLoader.StopLoadingDweb();
        }
    }
    #region 控制加载操作
    /// <summary>
    /// Coroutines are stopped first so none can assign mab again after it is unloaded.
    /// Unload(false) keeps instantiated objects, and UnloadUnusedAssets then frees assets that
    /// nothing references any more.
    /// </summary>
    public void StopDownLoad()
    {
        StopAllCoroutines();
        //清除dweb加载数据
        StopLoadingDweb();
        if (mab != null)
        {
            mab.Unload(false);
            mab = null;
        }
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// Destroys each global instance slot immediately and sets it to null, so later null checks
    /// pass and the next load creates fresh objects. The 4Dweb data is cleared as well.
    /// </summary>
    public void DestoryInstanceGameObject() {
        if (dWeb_starter != null) {
            UnityEngine.Object.DestroyImmediate(dWeb_starter);
        }
        dWeb_starter = null;
        if (GloabalDataManager.instance_Tshrit_GO != null) {
            UnityEngine.Object.DestroyImmediate(GloabalDataManager.instance_Tshrit_GO);
            GloabalDataManager.instance_Tshrit_GO = null;
        }
        if (GloabalDataManager.instance_Qr_Track_GO != null)
        {
            UnityEngine.Object.DestroyImmediate(GloabalDataManager.instance_Qr_Track_GO);
            GloabalDataManager.instance_Qr_Track_GO = null;

        }
        if (GloabalDataManager.instance_Qr_code_GO != null) {
            UnityEngine.Object.DestroyImmediate(GloabalDataManager.instance_Qr_code_GO);
            GloabalDataManager.instance_Qr_code_GO = null;
        }
        if (GloabalDataManager.instance_Lua_UI_GO != null)
        {
            UnityEngine.Object.DestroyImmediate(GloabalDataManager.instance_Lua_UI_GO);
            GloabalDataManager.instance_Lua_UI_GO = null;
        }
        GloabalDataManager._FourDwebData = null;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Lua加载
    /// <summary>
    /// 加载远端lua资源
    /// </summary>
    /// <param name="luaInfo"></param>
    /// <returns></returns>
    private IEnumerator DownloadUpdateFileJson(UrlLuaInfo luaInfo)
    {
        dataSetDownloadFailed = false;
        //本地路径
        string jsonPath = Application.persistentDataPath + "/" + luaInfo.mainUrlHead;
        string jsonfilePath = jsonPath + "/" + luaInfo.mainUrlHead + ".json";
        //网络路径
        string  url = baseHotFixUrl + luaInfo.mainUrlHead + "/" + luaInfo.mainUrlHead + ".json?v=" + DateTime.Now.ToString("yyyymmddhhmmss");
        Debug.LogFormat("json local path {0}   net path {1}", jsonfilePath, url);
        WWW json_www = new WWW(url);
        yield return json_www;
        if (!Directory.Exists(jsonPath))
        {
            Directory.CreateDirectory(jsonPath);
        }
        Debug.LogFormat("json data{0}", json_www.text);
        // The remote manifest needs a DirectionName string and a FileListAndroid array whose
        // entries have name, time, type and data. A missing key or text that cannot be parsed
        // throws and ends this coroutine.
        JsonData net_parm = JsonMapper.ToObject(json_www.text);   //网络json
        List<JsonFileInfo> net_json_list = new List<JsonFileInfo>();
        Debug.LogFormat("dir name {0}", net_parm["DirectionName"].ToString());
        JsonData parm_net = net_parm["FileListAndroid"];
        foreach (JsonData entry in parm_net)
        {
            JsonFileInfo fileInfo = new JsonFileInfo();
            fileInfo.name = entry["name"].ToString();
            fileInfo.time = entry["time"].ToString();
            fileInfo.type = entry["type"].ToString();
            // Every entry takes the manifest's single DirectionName, so all listed files are read
            // from and written to one directory.
            fileInfo.dirName = net_parm["DirectionName"].ToString();
            fileInfo.data = entry["data"].ToString();
            // Entries whose resolved path would leave persistentDataPath/dirName are dropped
            // before any download. For example, a name of "../x" resolves outside the directory
            // and is skipped.
            if (!StaysInDataPath(fileInfo.dirName, fileInfo.name))
            {
                Debug.LogFormat("skip file {0} in {1}", fileInfo.name, fileInfo.dirName);
                continue;
            }
            net_json_list.Add(fileInfo);
        }
        FileInfo json = new FileInfo(jsonfilePath);
        // With a local manifest, entries fall into three groups: names in both lists, which are
        // updated when their time differs; names only in the remote list, which are new; and names
        // only in the local list, which are deleted.
        if (json.Exists)
        {
            StreamReader sr_buffer = new StreamReader(jsonfilePath, Encoding.UTF8);
            string json_str = sr_buffer.ReadToEnd();
            sr_buffer.Dispose();
            JsonData local_parm = JsonMapper.ToObject(json_str);
            List<JsonFileInfo> loc_json_list = new List<JsonFileInfo>();
            JsonData parm_loc = local_parm["FileListAndroid"];
            foreach (JsonData entry in parm_loc)
            {
                JsonFileInfo fileInfo = new JsonFileInfo();
                fileInfo.name = entry["name"].ToString();
                fileInfo.time = entry["time"].ToString();
                fileInfo.type = entry["type"].ToString();
                fileInfo.data = entry["data"].ToString();
                // The directory also comes from the remote manifest, so local entries are resolved
                // in the same folder as the remote ones.
                fileInfo.dirName = net_parm["DirectionName"].ToString();
                loc_json_list.Add(fileInfo);
            }

            List<JsonFileInfo> dealFileInfo = new List<JsonFileInfo>();
            // Pairs entries by name. canUpdate is true when the time strings differ; for example,
            // remote "2" against local "1" gives true. A name that appears twice in the local list
            // adds the remote entry twice.
            for (int i = 0; i < net_json_list.Count; i++)
            {
                for (int j = 0; j < loc_json_list.Count; j++)
                {
                    if (net_json_list[i].name == loc_json_list[j].name)
                    {
                        net_json_list[i].canUpdate = net_json_list[i].time != loc_json_list[j].time ? true : false;
                        dealFileInfo.Add(net_json_list[i]);
                        Debug.LogFormat("name {0}  need update {1}", net_json_list[i].name, net_json_list[i].canUpdate);
                    }
                }
            }

            // Matched entries run in remote-list order, one at a time. A lua entry activates
            // instance_Qr_Track_GO, so a model entry has to come before it. Every type other than
            // unity3d, Vuforiadat included, also passes through loadingNetOthFile.
            for (int d = 0; d < dealFileInfo.Count; d++)
            {
                if (dealFileInfo[d].type == "unity3d")
                {
                    yield return StartCoroutine("LoadingNetModel", dealFileInfo[d]);
                }
                else if (dealFileInfo[d].type == "Vuforiadat")
                {
                    yield return StartCoroutine("DownLoadDataSetForVuforia", dealFileInfo[d]);
                }
                if (dealFileInfo[d].type != "unity3d")
                {
                    yield return StartCoroutine("loadingNetOthFile", dealFileInfo[d]);
                }
                // Removing the processed names leaves loc_json_list holding only local-only
                // entries and net_json_list holding only remote-only entries. RemoveAt inside a
                // forward loop skips the element after a match, which matters only when a name
                // occurs more than once.
                for (int f = 0; f < loc_json_list.Count; f++)
                {
                    if (dealFileInfo[d].name == loc_json_list[f].name)
                    {
                        loc_json_list.RemoveAt(f);
                    }
                }
                for (int g = 0; g < net_json_list.Count; g++)
                {
                    if (dealFileInfo[d].name == net_json_list[g].name)
                    {
                        net_json_list.RemoveAt(g);
                    }
                }
            }

            // Remote-only entries are loaded only when their canUpdate flag is already true;
            // nothing above sets it for entries that had no local match.
            if (net_json_list.Count > 0)
            {
                for (int i = 0; i < net_json_list.Count; i++)
                {
                    if (net_json_list[i].canUpdate)
                    {
                        net_json_list[i].canUpdate = true;
                        if (net_json_list[i].type == "unity3d")
                        {
                            yield return StartCoroutine("LoadingNetModel", net_json_list[i]);
                        }
                        else if (net_json_list[i].type == "Vuforiadat")
                        {
                            yield return StartCoroutine("DownLoadDataSetForVuforia", net_json_list[i]);
                        }
                        if (net_json_list[i].type != "unity3d")
                        {
                            yield return StartCoroutine("loadingNetOthFile", net_json_list[i]);
                        }
                    }
                }
            }
            // Files of entries that the remote list no longer names are deleted. unity3d entries
            // are stored with a ".unity3d" suffix, so "car" becomes jsonPath/car.unity3d. The path
            // check runs again before each delete.
            if (loc_json_list.Count > 0)
            {
                Debug.LogFormat("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
                for (int i = 0; i < loc_json_list.Count; i++)
                {
                    string delectFileName;
                    if (loc_json_list[i].type == "unity3d")
                    {
                        delectFileName = loc_json_list[i].name + ".unity3d";
                    }
                    else {
                        delectFileName = loc_json_list[i].name;
                    }
                    string targetPath = jsonPath + "/" + delectFileName;
                    if (StaysInDataPath(luaInfo.mainUrlHead, delectFileName))
                    {
                        ToolSingleManager.DelectTargetFile(targetPath);
                    }

                }
            }
            // The old manifest is removed here; the new one is written at the end only if no
            // data-set download failed.
            json.Delete();
        }
        else
        {
            // Without a local manifest, every entry is forced to canUpdate, so each one is fetched
            // from the network instead of read from disk.
            for (int i = 0; i < net_json_list.Count; i++)
            {
                net_json_list[i].canUpdate = true;
                if (net_json_list[i].type == "unity3d")
                {
                    yield return StartCoroutine("LoadingNetModel", net_json_list[i]);
                }
                else if (net_json_list[i].type == "Vuforiadat")
                {
                    yield return StartCoroutine("DownLoadDataSetForVuforia", net_json_list[i]);
                }
                if (net_json_list[i].type != "unity3d")
                {
                    yield return StartCoroutine("loadingNetOthFile", net_json_list[i]);
                }
            }
        }
        // After a data-set failure the request is released and the manifest is left unwritten.
        if (dataSetDownloadFailed)
        {
            json_www.Dispose();
            yield break;
        }
        // Writing the fetched manifest makes it the baseline for the next comparison.
        ToolSingleManager.WriteFileToLocalPath(jsonPath, "file", luaInfo.mainUrlHead + ".json", json_www);
    }

    /// <summary>
    /// GetFullPath resolves ".." segments before comparison, and both conditions must hold. For
    /// example, dirName "a" with fileName "../b" resolves to root/b, which is not inside root/a, so
    /// the result is false.
    /// </summary>
    private static bool StaysInDataPath(string dirName, string fileName)
    {
        string root = Path.GetFullPath(Application.persistentDataPath);
        string dir = Path.GetFullPath(root + "/" + dirName);
        string file = Path.GetFullPath(dir + "/" + fileName);
        return IsWithin(root, dir) && IsWithin(dir, file);
    }

    /// <summary>
    /// Trailing separators are trimmed so "x/" and "x" compare equal. Adding the separator before
    /// the prefix test stops "/data/app2" from counting as inside "/data/app". The comparison is
    /// ordinal, so case must match.
    /// </summary>
    private static bool IsWithin(string parent, string child)
    {
        string p = parent.TrimEnd('/', '\\');
        string c = child.TrimEnd('/', '\\');
        return c == p || c.StartsWith(p + Path.DirectorySeparatorChar, StringComparison.Ordinal);
    }
    /// <summary>
    /// 加载Model资源
    /// </summary>
    /// <param name="jsonFileinfo"></param>
    /// <returns></returns>
    IEnumerator LoadingNetModel(JsonFileInfo jsonFileinfo)
    {
        string locPath = "file://" + Application.persistentDataPath + "/" + jsonFileinfo.dirName + "/" + jsonFileinfo.name + ".unity3d";
        string chectLocPath = Application.persistentDataPath + "/" + jsonFileinfo.dirName + "/" + jsonFileinfo.name + ".unity3d";
        string url = baseHotFixUrl + jsonFileinfo.dirName + "/" + jsonFileinfo.name + "_unity3d" + GloabalDataManager.platform_info
            + "?v=" + DateTime.Now.ToString("yyyymmddhhmmss");
        Debug.LogFormat("locPath {0}", chectLocPath);

        // The local copy is used only when the entry is not flagged for update and the file is
        // present.
        bool isLoadLoc = !jsonFileinfo.canUpdate && ToolSingleManager.ChectFileExist(chectLocPath);
        string loadPath;
        if (isLoadLoc)
        {
            loadPath = locPath;
        }
        else
        {
            loadPath = url;
        }

        // QR and target catching are closed and the downloading flag is set before the progress
        // page appears.
        ToolSingleManager.CloseQrCodeAndTargetImgCatch();
        GloabalDataManager.isDownLoading = true;
        TTUIPage.ShowPage<DownLoadingBarPage>();
        WWW model_www = new WWW(loadPath);
        Debug.LogFormat("url is {0}", loadPath);
        // Polls once per frame, so the progress bar tracks the request until it finishes.
        while (!model_www.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(model_www.progress,"u3d文件");
        }
        // On error the page is closed and the coroutine returns without touching mab or any global
        // slot.
        if (model_www.error != null)
        {
            Debug.LogFormat(model_www.error);
            TTUIPage.ClosePage<DownLoadingBarPage>();
            yield break;
        }
        yield return model_www;
        // The previous bundle is released with Unload(false) before mab is replaced, so instances
        // created from it stay in the scene.
        if (mab != null)
        {
            mab.Unload(false);
            mab = null;
        }
		mab = model_www.assetBundle;
        Debug.LogFormat("jsonFileinfo name {0} data {1}  type {2}",jsonFileinfo.name ,jsonFileinfo.data,jsonFileinfo.type);
        Debug.LogFormat("name {0} time {1} type{2} Dirname {3}", jsonFileinfo.name, jsonFileinfo.time, jsonFileinfo.type,jsonFileinfo.dirName);
        // The entry's data field chooses the slot. "model" fills the tracking slot, adds
        // ShowModleController and stays inactive until a lua entry activates it. "ui" goes to the
        // Lua UI slot.
        if (jsonFileinfo.data == "model")
        {
            GloabalDataManager.instance_Qr_Track_GO = Instantiate(mab.LoadAsset(jsonFileinfo.name)) as GameObject;
            GloabalDataManager.instance_Qr_Track_GO.AddComponent<ShowModleController>();
            GloabalDataManager.instance_Qr_Track_GO.name = jsonFileinfo.name + "_model";
            QRCodeTrackableEventHandler.isCatchModle = true;
            GloabalDataManager.instance_Qr_Track_GO.SetActive(false);
        }
        if (jsonFileinfo.data == "ui") { 
            GloabalDataManager.instance_Lua_UI_GO = Instantiate(mab.LoadAsset(jsonFileinfo.name)) as GameObject;
            GloabalDataManager.instance_Lua_UI_GO.name = jsonFileinfo.name;
            GameObject luaUI_Root = GameObject.Find("UIRoot");
            // GameObject.Find returns only an active object named UIRoot. Passing false keeps the
            // prefab's local layout under that parent.
            GloabalDataManager.instance_Lua_UI_GO.transform.SetParent(luaUI_Root.transform, false);
            GloabalDataManager.instance_Lua_UI_GO.SetActive(false);
        }
        // Network loads record their byte count and save the bundle; local loads only release the
        // request.
        if (!isLoadLoc)
        {
            ToolSingleManager.SetCacheSize(model_www.bytesDownloaded);
            string filePath = Application.persistentDataPath + "/" + jsonFileinfo.dirName;
            ToolSingleManager.WriteFileToLocalPath(filePath, "unity3d", jsonFileinfo.name, model_www);
        }
        else {
            model_www.Dispose();
        }
        TTUIPage.ClosePage<DownLoadingBarPage>();
    }
    /// <summary>
    /// 加载Lua相关file文件
    /// </summary>
    /// <param name="jsonFileinfo"></param>
    /// <returns></returns>
    IEnumerator loadingNetOthFile(JsonFileInfo jsonFileinfo)
    {
        string datPath = Application.persistentDataPath + "/" + jsonFileinfo.dirName;
        string url = baseHotFixUrl + jsonFileinfo.dirName + "/" + jsonFileinfo.name +"?v=" + DateTime.Now.ToString("yyyymmddhhmmss");
        // An unchanged entry is not downloaded. A lua entry only registers the loaded objects with
        // the Lua side and runs the directory's Lua logic; any other type simply returns.
        if (!jsonFileinfo.canUpdate)
        {
            if (jsonFileinfo.type == "lua")
            {
                // Needs instance_Qr_Track_GO to be set by an earlier model entry; the UI slot is
                // optional and is registered first when present.
                GloabalDataManager.instance_Qr_Track_GO.SetActive(true);
                if (GloabalDataManager.instance_Lua_UI_GO != null)
                {
                    GloabalDataManager.instance_Lua_UI_GO.SetActive(true);
                    InLuaJection uiInjection = new InLuaJection();
                    uiInjection.obj_name = GloabalDataManager.instance_Lua_UI_GO.name;
                    uiInjection.obj_value = GloabalDataManager.instance_Lua_UI_GO;
                    XluaSingler.Instance.AddTargetObj(uiInjection);
                }

                InLuaJection modelInjection = new InLuaJection();
                modelInjection.obj_name = GloabalDataManager.instance_Qr_Track_GO.name;
                modelInjection.obj_value = GloabalDataManager.instance_Qr_Track_GO;
                XluaSingler.Instance.AddTargetObj(modelInjection);

                XluaSingler.Instance.loadLuaFileLogicl(jsonFileinfo.dirName);
            }
            yield break;
        }

        TTUIPage.ShowPage<DownLoadingBarPage>();
        WWW file_www = new WWW(url);
        while (!file_www.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(file_www.progress, jsonFileinfo.name);
        }
        if (file_www.error != null)
        {
            Debug.LogFormat(file_www.error);
            TTUIPage.ClosePage<DownLoadingBarPage>();
            yield break;
        }

        // Once the request has finished, its byte count is added to the cache size and its bytes
        // are saved under the entry name.
        yield return file_www;
        ToolSingleManager.SetCacheSize(file_www.bytesDownloaded);
        ToolSingleManager.WriteFileToLocalPath(datPath, "file", jsonFileinfo.name, file_www);
        FileInfo createfile = new FileInfo(datPath + "/" + jsonFileinfo.name);
        // The loop exits only when createfile reports the file as existing, so Lua logic never
        // starts before this check passes.
        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (createfile.Exists) { break; }
        }

        // Same registration as the unchanged-entry branch, but run only after a fresh copy is on
        // disk.
        if (jsonFileinfo.type == "lua" )
        {
            GloabalDataManager.instance_Qr_Track_GO.SetActive(true);
            if (GloabalDataManager.instance_Lua_UI_GO != null)
            {
                GloabalDataManager.instance_Lua_UI_GO.SetActive(true);
                InLuaJection uiInjection = new InLuaJection();
                uiInjection.obj_name = GloabalDataManager.instance_Lua_UI_GO.name;
                uiInjection.obj_value = GloabalDataManager.instance_Lua_UI_GO;
                XluaSingler.Instance.AddTargetObj(uiInjection);
            }
            InLuaJection modelInjection = new InLuaJection();
            modelInjection.obj_name = GloabalDataManager.instance_Qr_Track_GO.name;
            modelInjection.obj_value = GloabalDataManager.instance_Qr_Track_GO;
            XluaSingler.Instance.AddTargetObj(modelInjection);
            XluaSingler.Instance.loadLuaFileLogicl(jsonFileinfo.dirName);
        }
        TTUIPage.ClosePage<DownLoadingBarPage>();
    }
    /// <summary>
    /// 加载Vuforia数据文件
    /// </summary>
    /// <param name="jsonFileinfo"></param>
    /// <returns></returns>
    IEnumerator DownLoadDataSetForVuforia(JsonFileInfo jsonFileinfo)
    {
        // For dirName "abc" and name "abc.dat", the files are persistentDataPath/abc/abc.dat and
        // persistentDataPath/abc/abc.xml.
        string datPath = Application.persistentDataPath + "/" + jsonFileinfo.dirName;
        string datfilePath = datPath + "/" + jsonFileinfo.name;
        string xmlfilePath = datPath + "/" + jsonFileinfo.dirName + ".xml";
        // An unchanged data set is not downloaded again; only the listener for the directory is
        // hidden.
        if (!jsonFileinfo.canUpdate)
        {
            VuforiaController.Instance.SendActionListenerHide(jsonFileinfo.dirName);
            yield break;
        }
        FileInfo _txml = new FileInfo(xmlfilePath);
        FileInfo _tdat = new FileInfo(datfilePath);
        // Both files are removed when either one exists; FileInfo.Delete does nothing for a file
        // that is absent.
        if (_txml.Exists || _tdat.Exists)
        {
            _txml.Delete();
            _tdat.Delete();
        }

        string dat_url = baseHotFixUrl + jsonFileinfo.dirName + "/" + jsonFileinfo.name +"?"+
            DateTime.Now.ToString("yyyymmddhhmmss");
        string xm_url = baseHotFixUrl  + jsonFileinfo.dirName + "/" + jsonFileinfo.dirName + ".xml?" +
            DateTime.Now.ToString("yyyymmddhhmmss");
        WWW www_dat = new WWW(dat_url);

        TTUIPage.ShowPage<DownLoadingBarPage>();
        while (!www_dat.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(www_dat.progress, jsonFileinfo.name);
        }


        yield return www_dat;

        // A failed dat download sets dataSetDownloadFailed, so the calling manifest is not saved
        // and the XML is never requested.
        if (www_dat.error != null)
        {
            Debug.LogFormat("www_dat error {0}", dat_url);
            www_dat.Dispose();
            TTUIPage.ClosePage<DownLoadingBarPage>();
            dataSetDownloadFailed = true;
            yield break;
        }
        if (!Directory.Exists(datfilePath))
        {
            Directory.CreateDirectory(datPath);
        }
        // The dat file is saved before the XML is requested, so a later XML failure leaves the new
        // dat on disk with the failure flag set.
        File.WriteAllBytes(datfilePath, www_dat.bytes);
        www_dat.Dispose();

        TTUIPage.ClosePage<DownLoadingBarPage>();

        TTUIPage.ShowPage<DownLoadingBarPage>();
        WWW www_xml = new WWW(xm_url);
        while (!www_xml.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(www_xml.progress, jsonFileinfo.name);
        }
        yield return www_xml;
        if (www_xml.error != null)
        {
            Debug.LogFormat("www_dat error {0}", xm_url);
            www_xml.Dispose();
            TTUIPage.ClosePage<DownLoadingBarPage>();
            dataSetDownloadFailed = true;
            yield break;
        }
        File.WriteAllBytes(xmlfilePath, www_xml.bytes);
        www_xml.Dispose();
        TTUIPage.ClosePage<DownLoadingBarPage>();

        // Once both files are saved, the XML path is recorded in the data set settings and the
        // data set is loaded from its absolute path. The listener is hidden only when the load
        // callback fires.
        MultyLoadDataSet vuforia_data_set = new MultyLoadDataSet();
        DatInfo datinfo = new DatInfo(0, xmlfilePath);
        SaveDataSetting.UpdateXmlDataSet(datinfo, jsonFileinfo.dirName);
        vuforia_data_set.LoadDataSetCallbackAction += () => {
            VuforiaController.Instance.SendActionListenerHide(jsonFileinfo.dirName);
        };
        vuforia_data_set.DeviceApplictionPathLoadDataSet(xmlfilePath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE);

    }
    #endregion

    #region 查询资源状态
    /// <summary>
    /// 查询资源状态
    /// </summary>
    /// <param name="baseInfo"></param>
    /// <returns></returns>
    IEnumerator ChectResUpdateState(BaseDownLoad baseInfo) {
        // Always fetches the remote version XML, then compares only this bundle's entry against
        // the local copy.
        string fileName = "VersionMD5_android.xml";
        string xmlUrl = net_url + fileName;
        string locPath = Application.persistentDataPath + "/VersionMD5_android.xml";
        FileInfo locFile = new FileInfo(locPath);
        bool bundleDownloadFailed = false;
        // Local flag that decides, after the load finishes, whether the remote XML may replace the
        // local one.
        baseInfo.FailDownloadCallback += () => { bundleDownloadFailed = true; };
        WWW xml_w = new WWW(xmlUrl + "?v=" + DateTime.Now.ToString("yyyymmddhhmmss"));
        yield return xml_w;
        if (locFile.Exists)
        {
            Dictionary<string, List<string>> locDic = ToolSingleManager.ReadMD5File();
            Dictionary<string, List<string>> netDic = ToolSingleManager.ReadMD5File(xml_w.bytes);

            // The key matches the remote file name, for example "car" + "_unity3d" +
            // platform_info.
            string bundleName = baseInfo.Down_load_url_name + "_unity3d" + GloabalDataManager.platform_info;
            List<string> locList = null;
            List<string> netList = null;
            locDic.TryGetValue(bundleName, out locList);
            netDic.TryGetValue(bundleName, out netList);
            // Only the first value of each list is compared. When the key is missing from both
            // dictionaries, nothing is loaded and the remote XML is still saved.
            if (locList != null && netList != null)
            {
                Debug.LogFormat(" loc data {0}   net data {1}", locList[0], netList[0]);
                if (locList[0] != netList[0])
                {
                    baseInfo.needUpdate = true;
                    Debug.LogFormat(" ============ 有更新 {0}", baseInfo.Down_load_url_name);
                }
                else
                {
                    baseInfo.needUpdate = false;
                    Debug.LogFormat(" ============ 没有更新 {0}", baseInfo.Down_load_url_name);
                }
                yield return StartCoroutine("DownLoadingV2", baseInfo);

            }
            else if (locList == null && netList != null)
            {
                Debug.LogFormat(" ============ 有新增文件 {0}", baseInfo.Down_load_url_name);
                yield return StartCoroutine("DownLoadingV2", baseInfo);
            }
            else if (locList != null && netList == null)
            {
                string targetPath = Application.persistentDataPath + "/" + bundleName + ".unity3d";
                Debug.LogFormat(" ============ 有文件被删除 {0}", baseInfo.Down_load_url_name);
                ToolSingleManager.DelectTargetFile(targetPath);
            }
        }
        else
        {
            // With no local XML there is nothing to compare against, and DownLoadingV2 chooses
            // local or network from the file and needUpdate alone.
            yield return StartCoroutine("DownLoadingV2", baseInfo);

        }
        // A failed bundle download keeps the old list, so the next check downloads the bundle again.
        if (bundleDownloadFailed)
        {
            xml_w.Dispose();
            yield break;
        }
        // Saving the remote XML only after a successful load makes it the new baseline, and the
        // bundle stays listed with its old value after a failure.
        ToolSingleManager.WriteFileToLocalPath(Application.persistentDataPath, "file", fileName, xml_w);
    }
    #endregion

    #region 资源类加载(Model和Tshit)
    IEnumerator DownLoadingV2(BaseDownLoad info)
    {
        ToolSingleManager.CloseQrCodeAndTargetImgCatch();
        GloabalDataManager.isDownLoading = true;

        string PrefbaName = info.Down_load_url_name;
        string bundleName = PrefbaName + "_unity3d" + GloabalDataManager.platform_info;
        string netPath = net_url + bundleName + "?v=" + DateTime.Now.ToString("yyyymmddhhmmss");
        string locPath = Application.persistentDataPath + "/" + bundleName + ".unity3d";
        FileInfo locInfo = new FileInfo(locPath);
        // The local file is used only when it exists and the caller did not set needUpdate.
        bool locFileExist = locInfo.Exists && !info.needUpdate;
        string url;
        if (locFileExist)
        {
            url = "file://" + locPath;
        }
        else
        {
            url = netPath;
        }
        Debug.LogFormat("下载地址为{0}", url);
        TTUIPage.ShowPage<DownLoadingBarPage>();
        WWW download_www = new WWW(url);
        while (!download_www.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(download_www.progress, "u3d文件");
        }
        yield return download_www;
        // On error every failure handler runs; clearing info affects only this local variable.
        if (download_www.error != null)
        {
            Debug.LogFormat(download_www.error);
            TTUIPage.ClosePage<DownLoadingBarPage>();
            if (info.FailDownloadCallback != null)
            {
                info.FailDownloadCallback();
                info = null;
            }
            yield break;

        }
        ToolSingleManager.SetCacheSize(download_www.bytesDownloaded);
        // mab is replaced here, and the caller receives the same bundle through M_assetBundle.
        mab = download_www.assetBundle;
        info.M_assetBundle = mab;
        Debug.LogFormat("prefab name :{0}bundle name : {1}", PrefbaName, mab.name);
        // bundleType picks the global slot and setup. Three types activate the instance and put it
        // on layer 9; the Tshrit type follows the tracker's current catch state.
        if (info.bundleType == AppLoadingBundleType.NormalImage_Bundle)
        {
            GloabalDataManager.instance_Qr_Track_GO = Instantiate(mab.LoadAsset(PrefbaName)) as GameObject;
            GloabalDataManager.instance_Qr_Track_GO.name = PrefbaName;
            GloabalDataManager.instance_Qr_Track_GO.AddComponent<ShowModleController>();
            QRCodeTrackableEventHandler.isCatchModle = true;
            GloabalDataManager.instance_Qr_Track_GO.SetActive(true);
            ToolSingleManager.SetTargetLayer(9, GloabalDataManager.instance_Qr_Track_GO);
        }
        if (info.bundleType == AppLoadingBundleType.FitOrdinary_TrackImage_Bundle)
        {
            GloabalDataManager.instance_Qr_Track_GO = Instantiate(mab.LoadAsset(PrefbaName)) as GameObject;
            GloabalDataManager.instance_Qr_Track_GO.name = PrefbaName;
            GloabalDataManager.instance_Qr_Track_GO.AddComponent<ShowModleController>();
            // The data set is registered and loaded from StreamingAssets only when the bundle came
            // from the network.
            if (!locFileExist)
            {
                DatInfo datinfo = new DatInfo(1, PrefbaName);
                MultyLoadDataSet vuforia_data_set = new MultyLoadDataSet();
                SaveDataSetting.UpdateXmlDataSet(datinfo, PrefbaName);
                vuforia_data_set.LoadDataSetCallbackAction += () =>
                {
                    VuforiaController.Instance.SendActionListenerHide(PrefbaName); 
                };
                vuforia_data_set.StreamingAssetsPathLoadDataSet(PrefbaName);
            }
            QRCodeTrackableEventHandler.isCatchModle = true;
            GloabalDataManager.instance_Qr_Track_GO.SetActive(true);
            ToolSingleManager.SetTargetLayer(9, GloabalDataManager.instance_Qr_Track_GO);

        }

        if (info.bundleType == AppLoadingBundleType.Common_GO_Bundle)
        {
            GloabalDataManager.instance_Qr_code_GO = Instantiate(mab.LoadAsset(PrefbaName)) as GameObject;
            GloabalDataManager.instance_Qr_code_GO.name = PrefbaName;
            GloabalDataManager.instance_Qr_code_GO.AddComponent<ShowModleController>();
            GloabalDataManager.instance_Qr_code_GO.SetActive(true);
            QRCodeTrackableEventHandler.isCatchModle = true;
            VuforiaController.Instance.SendActionListenerHide(PrefbaName);
            ToolSingleManager.SetTargetLayer(9, GloabalDataManager.instance_Qr_code_GO);

        }
        if (info.bundleType == AppLoadingBundleType.Tshrit_TrackImage_Bundle)
        {
            GloabalDataManager.instance_Tshrit_GO = Instantiate(mab.LoadAsset(PrefbaName)) as GameObject;
            // "_2017" is stripped from the instance name and from PrefbaName before the listener
            // is hidden, so "shirt_2017" becomes "shirt".
            GloabalDataManager.instance_Tshrit_GO.name = PrefbaName.Replace("_2017", string.Empty);
            if (MelroliaTshritImageTrackableEventHandler.isCatchTshrit)
            {
                GloabalDataManager.instance_Tshrit_GO.SetActive(true);
            }
            else
            {
                GloabalDataManager.instance_Tshrit_GO.SetActive(false);
            }
            if (PrefbaName.Contains("_2017"))
            {
                PrefbaName = PrefbaName.Replace("_2017", string.Empty);
            }
            VuforiaController.Instance.SendActionListenerHide(PrefbaName);
        }
        TTUIPage.ClosePage<DownLoadingBarPage>();
        // The success callback runs before the bundle is written to disk.
        if (info.SuccessDownloadCallback != null)
        {
            info.SuccessDownloadCallback();
        }
        // Runs for local loads too, writing the bytes read from the local file back under the same
        // bundle name.
        ToolSingleManager.WriteFileToLocalPath(Application.persistentDataPath, "unity3d", bundleName, download_www);
        info = null;
    }
    #endregion
    #region  4Dweb加载
    /// <summary>
    /// Does nothing while a 4Dweb instance exists. In SLAM display mode it loads the SLAM scene
    /// asynchronously; otherwise it moves the camera and instantiates the 4Dweb prefab from
    /// Resources.
    /// </summary>
    private void Downloading4Dweb()
    {
        if (dWeb_starter == null) {
            ToolSingleManager.CloseQrCodeAndTargetImgCatch();
            GloabalDataManager.isDownLoading = true;
            if (VuforiaController.Instance != null)
            {
                VuforiaController.Instance.SendActionListenerHide("QRCodeImageTarget");
            }
            if (GloabalDataManager._modeShowType == ModelShowType.SlamScene_Display)
            {
                SceneManager.LoadSceneAsync("SlamScene");
            }
            else
            {
                VuforiaController.Instance.SetCamPosForLoadingDwebItem();
                //加载dweb相关资源
                dWeb_starter = Instantiate(Resources.Load("melrolia/4Dweb")) as GameObject;
            }              
        }
    }
    #endregion

}
