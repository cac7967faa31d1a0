/*
 * Static helpers used across the app. They cover network checks that show error pages, calls into
 * the Android activity through JNI, and switches for QR and image recognition. They also cover
 * file and directory management under local storage, cache-size bookkeeping in PlayerPrefs,
 * parsing of MD5 manifest XML, and arithmetic for splitting a count into groups of twelve. The
 * class holds no state of its own; persistent values live in PlayerPrefs and on disk. The Android
 * helpers call methods by name on the current activity, so that Java class must define them.
 */
using GarlaLia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml;
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
public class ToolSingleManager
{
    /// <summary>
    /// Returns false and shows the no-network page only when reachability reports no network. Wi-Fi
    /// and mobile data both count as online.
    /// </summary>
    public static bool GetNetWorkState()
    {
        MelroliaEmnu.AppNetStateType netState = GetAppNetStateType();
        if (netState == MelroliaEmnu.AppNetStateType.NoNetWork)
        {
            TTUIPage.ShowPage<NetErrorTipPage>();
            return false;
        }
        return true;
    }

    public static bool ServerResourceError()
    {
        TTUIPage.ShowPage<ResErrorTipPage>();
        return true;
    }

    /// <summary>
    /// 在unity中判断Application.internetReachability 值，来实现程序中的联网设置
    /// </summary>
    private static MelroliaEmnu.AppNetStateType GetAppNetStateType()
    {
        // Starts as NoNetWork, so any reachability value not matched below is reported as offline.
        MelroliaEmnu.AppNetStateType netStateType = MelroliaEmnu.AppNetStateType.NoNetWork;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            netStateType = MelroliaEmnu.AppNetStateType.NoNetWork;
        }

        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            netStateType = MelroliaEmnu.AppNetStateType.Wifi;
        }

        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            netStateType = MelroliaEmnu.AppNetStateType.MobileNet;
        }

        return netStateType;
    }

    public static void SendActionToNativeNetSet()
    {
        // Gets the running Unity activity and calls its Java method PopNetSetView with no
        // arguments.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.Call("PopNetSetView");
    }

    /// <summary>
    /// 调用安卓原生的打开浏览器功能 传入连接的地址
    /// </summary>
    public static void OpenWebBroswerToNative(string url)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        // Passes the URL unchanged as the single argument to the activity's OpenWebBrowser method.
        jo.Call("OpenWebBrowser", url);
    }

    public static void SendMessageToNativeToast(string message, int duration)
    {
        Debug.Log("记得注释我");
    }

    /// <summary>
    /// Both recognition flags are static on their handler classes, so this turns off QR and Tshrit
    /// image recognition for every tracker at once.
    /// </summary>
    public static void CloseQrCodeAndTargetImgCatch()
    {
        QRCodeTrackableEventHandler.IsOpenRecogniseQRImg = false;
        MelroliaTshritImageTrackableEventHandler.isCanRecongnizeTshritImg = false;
    }

    public static void OpenQrCodeAndTargetImgCatch()
    {
        QRCodeTrackableEventHandler.IsOpenRecogniseQRImg = true;
        MelroliaTshritImageTrackableEventHandler.isCanRecongnizeTshritImg = true;
    }

    /// <summary>
    /// 震动提醒
    /// </summary>
    public static void ShockReminder()
    {
        Handheld.Vibrate();
    }

    /// <summary>
    /// Returns the combined path whether it was just created or already existed.
    /// Directory.CreateDirectory also creates any missing parent folders.
    /// </summary>
    public static string CreateDirectory(string mainpath_str, string dicname)
    {
        string folder_path = mainpath_str + "/" + dicname;

        if (!Directory.Exists(folder_path))
        {
            Directory.CreateDirectory(folder_path);

            return folder_path;
        }
        else if (Directory.Exists(folder_path))
        {
            return folder_path;
        }
        return string.Empty;
    }

    /// <summary>
    /// Deletes the top-level files, then the whole tree recursively. Returns false and logs the
    /// exception if the path is missing or any delete throws.
    /// </summary>
    public static bool DeleteDirectory(string deletePath)
    {
        //删除文件夹
        try
        {
            if (Directory.Exists(deletePath))
            {
                DirectoryInfo direction = new DirectoryInfo(deletePath);
                FileInfo[] files = direction.GetFiles();
                if (files.Length > 0)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        files[i].Delete();
                    }
                }
                direction.Delete(true);
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.LogFormat(e.ToString());
        }
        return false;
    }

    /// <summary>
    /// 删除指定文件夹下所有文件
    /// </summary>
    /// <param name="folder_path">文件夹的物理路径</param>
    public static bool DeleteDirectoryAllFiles(string folder_path)
    {
        try
        {
            // Removes every file at any depth but keeps every directory. The first loop clears
            // files one level down, then the recursive search removes the rest. A missing folder
            // throws inside the try, so the method returns false.
            DirectoryInfo Folder = new DirectoryInfo(folder_path);
            DirectoryInfo[] subDirectorys = Folder.GetDirectories();
            for (int i = 0; i < subDirectorys.Length; i++)
            {
                FileInfo[] files_mFileInfo = subDirectorys[i].GetFiles();
                for (int ii = 0; ii < files_mFileInfo.Length; ii++)
                {
                    files_mFileInfo[ii].Delete();
                }
            }
            foreach (FileInfo file in Folder.GetFiles("*", SearchOption.AllDirectories))
            {
                file.Delete();
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogFormat(e.ToString());
        }
        return false;
    }

    public static void DeleteAllFile(string srcPath)
    {
        try
        {
            // Empties the folder, deleting subdirectories recursively and files directly, but
            // keeps the folder itself. Exceptions are rethrown to the caller.
            DirectoryInfo dir = new DirectoryInfo(srcPath);
            FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
            foreach (FileSystemInfo i in fileinfo)
            {
                if (i is DirectoryInfo)     //判断是否文件夹
                {
                    DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                    subdir.Delete(true);          //删除子目录和文件
                }
                else
                {
                    File.Delete(i.FullName);      //删除指定文件
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 下载apk更新
    /// </summary>
    public static void UpdateApk(string url)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        // Hands the URL to the activity's DownLoadAPK method as its only argument.
        jo.Call("DownLoadAPK", url);
    }

    /// <summary>
    /// start结束字符串范围内字符剪切
    /// </summary>
    /// <param name="strStart"></param>
    /// <param name="strEnd"></param>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string SplitStrValue(string strStart, string strEnd, string text)
    {
        // Returns the shortest text between the first strStart and the following strEnd, excluding
        // both markers. For example, start "<a>" and end "</a>" on "x<a>hi</a>" give "hi". Both
        // markers are inserted as regex patterns, so regex metacharacters in them act as pattern
        // syntax. If nothing matches, the result is an empty string.
        Regex regSummary = new Regex("(?<=(" + strStart + "))[.\\s\\S]*?(?=(" + strEnd + "))", RegexOptions.Multiline | RegexOptions.Singleline);
        return regSummary.Match(text).Value;
    }

    /// <summary>
    /// 求所有需要请求Web的个数
    /// </summary>
    /// <param name="totalCount"></param>
    /// <returns></returns>
    public static int CalculateCurWebIndex(int totalCount)
    {
        // Number of full groups of twelve: 25 gives 2, 11 gives 0, and 24 gives 2.
        if (totalCount < 12)
        {
            return 0;
        }
        else
        {
            return totalCount / 12;
        }
    }

    /// <summary>
    /// Leftover count after the full groups: 25 gives 1, 11 gives 11, and 24 gives 0.
    /// </summary>
    public static int CalculateCurWebRemaiNum(int totalCount)
    {
        if (totalCount < 12)
        {
            return totalCount;
        }
        else
        {
            return totalCount % 12;
        }
    }

    public static bool CalculateIsReduceNum(int totalCount)
    {
        // True when the leftover count is odd. For example, 25 leaves 1, giving true, while 26
        // leaves 2, giving false.
        int remain = totalCount < 12 ? totalCount : totalCount % 12;
        if (remain % 2 != 0)
        {
            return true;
        }
        return false;
    }

    public static bool DelectTargetFile(string filepath)
    {
        //定义文件信息对象
        FileInfo _fileInfo = new FileInfo(filepath);
        // Returns true only when the file existed and was deleted; a missing file returns false.
        if (_fileInfo.Exists)
        {
            Debug.LogFormat("删除成功 {0}", filepath);
            _fileInfo.Delete();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false and logs on any IO error. In both outcomes the passed WWW is disposed, so
    /// callers must not use it afterwards.
    /// </summary>
    public static bool WriteFileToLocalPath(string path, string fileType, string fileName, WWW www)
    {
        try
        {
            string writePath;
            //Unity3d文件添加后缀为.unity3d
            if (fileType == "unity3d")
            {
                writePath = path + "/" + fileName + "." + fileType;
            }
            else
            {
                writePath = path + "/" + fileName;
            }
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            //定义文件信息对象
            FileInfo _fileInfo = new FileInfo(writePath);
            // Any existing file is removed first, so the written bytes fully replace the old
            // content.
            if (_fileInfo.Exists)
            {
                _fileInfo.Delete();
            }

            File.WriteAllBytes(writePath, www.bytes);
        }
        catch (Exception ex)
        {
            Debug.LogFormat("error {0}", ex.ToString());
            www.Dispose();
            return false;
        }
		www.Dispose();
        return true;
    }

    public static int GetCacheSize()
    {
        if (PlayerPrefs.HasKey("CacheData"))
        {
            int size = PlayerPrefs.GetInt("CacheData");
            // The stored value is in bytes, and two divisions by 1024 give whole megabytes. For
            // example, 5,767,168 gives 5, and anything under 1 MB gives 0.
            size = size / 1024;
            size = size / 1024;
            return size;
        }
        return 0;
    }

    public static void SetCacheSize(int size)
    {

        // Adds size to the running byte total that GetCacheSize reads; a negative size lowers it.
        // The total is an int, so it wraps past int.MaxValue bytes, about 2 GB.
        if (PlayerPrefs.HasKey("CacheData"))
        {
            int cacheSize = PlayerPrefs.GetInt("CacheData");
            PlayerPrefs.SetInt("CacheData", cacheSize + size);
        }
        else
        {
            PlayerPrefs.SetInt("CacheData", size);
        }
    }

    //读取并解析MD5文件
    public static Dictionary<string, List<string>> ReadMD5File(byte[] data)
    {
        // Each child element of the root maps its FileName attribute to a list holding MD5 then
        // Size. Missing attributes become empty strings, non-element children are skipped, and a
        // repeated FileName keeps its first entry. Setting XmlResolver to null stops external
        // resources from being fetched during Load.
        var info = new Dictionary<string, List<string>>();
        var xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        Stream xmlStream = new MemoryStream(data);
        xmlDoc.Load(xmlStream);

        XmlElement root = xmlDoc.DocumentElement;
        //#当前这个节点中有几个子节点
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node is XmlElement)
            {
                List<string> valueList = new List<string>();

                string fileName = (node as XmlElement).GetAttribute("FileName");
                string md5 = (node as XmlElement).GetAttribute("MD5");
                string size = (node as XmlElement).GetAttribute("Size");

                valueList.Add(md5);
                valueList.Add(size);

                if (!info.ContainsKey(fileName))
                {
                    info.Add(fileName, valueList);
                }

            }
        }
        root = null;
        xmlDoc = null;
        return info;
    }

    /// <summary>
    /// 检查当前的MD5文件是否存在
    /// </summary>
    /// <returns></returns>
    public static bool ChectMD5File()
    {
        // Uses the same fixed file under persistentDataPath that the parameterless ReadMD5File
        // loads.
        string fileMd5_path = Application.persistentDataPath + "/VersionMD5_android.xml";
        //定义文件信息对象
        FileInfo _fileInfo = new FileInfo(fileMd5_path);
        if (_fileInfo.Exists)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 读取本地的MD5文件
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, List<string>> ReadMD5File()
    {
        var info = new Dictionary<string, List<string>>();
        string fileMd5_path = Application.persistentDataPath + "/VersionMD5_android.xml";

        // A missing local manifest gives an empty dictionary; otherwise the file is parsed the
        // same way as the byte-array overload.
        if (!File.Exists(fileMd5_path))
        {
            return info;
        }
        var xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(fileMd5_path);

        XmlElement root = xmlDoc.DocumentElement;
        //#当前这个节点中有几个子节点
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node is XmlElement)
            {
                List<string> valueList = new List<string>();

                string fileName = (node as XmlElement).GetAttribute("FileName");
                string md5 = (node as XmlElement).GetAttribute("MD5");
                string size = (node as XmlElement).GetAttribute("Size");

                valueList.Add(md5);
                valueList.Add(size);

                if (!info.ContainsKey(fileName))
                {
                    info.Add(fileName, valueList);
                }

            }
        }
        root = null;
        xmlDoc = null;
        return info;
    }

    /// <summary>
    /// 判断当前的文件是否存在
    /// </summary>
    /// <param name="filePath"></param>
    public static bool ChectFileExist(string filePath)
    {
        FileInfo _fileInfo = new FileInfo(filePath);
        if (_fileInfo.Exists)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获取当前IphoneX 类型
    /// </summary>
    /// <returns></returns>
    public static IphoneDevice GetIphoneDev()
    {
        IphoneDevice iphoneType = IphoneDevice.None;
        //iPhone10,6 日版 iPhone 8 Plus 港版美版欧版 iPhone 8 Plus ios 
        //iPhone10,3 港版美版欧版 iPhone X ios

        string iphoneType_str = SystemInfo.deviceModel;
        // Only these two model identifiers map to IphoneX; every other device, including non-Apple
        // ones, gives None.
        if (iphoneType_str == "iPhone10,6" || iphoneType_str == "iPhone10,3")
        {
            iphoneType = IphoneDevice.IphoneX;
        }
        return iphoneType;
    }

    public static void SetTargetLayer(int layerIndex, GameObject target)
    {
        // The result includes target itself. Inactive children are skipped because includeInactive
        // defaults to false, so they keep their old layer.
        Transform[] _childrenTransform = target.transform.GetComponentsInChildren<Transform>();

        foreach (var trans in _childrenTransform)
        {
            trans.gameObject.layer = layerIndex;
        }
    }
}
