/*
 * Checks how the bundle download compares the saved and served MD5 lists, what a failed download
 * leaves behind, how a T-shirt bundle waits for its target, and how data.xml and dataset loading
 * handle odd input. Most cases write the saved list and files into the persistent folder, serve
 * the rest through App.Serve, call DownLoadAssetBundleV2 directly and count the server's requests
 * for the bundle.
 */
using System.IO;
using System.Linq;
using System.Xml;
using MelroliaEmnu;
using Stubs;
using UnityEngine;
using Vuforia;
using Xunit;

public class BundleRuleTests
{
    /// <summary>
    /// Where a downloaded bundle is stored, for example b1_unity3d_android.unity3d for b1.
    /// </summary>
    static string Saved(string name) { return Path.Combine(App.Persistent, name + "_unity3d_android.unity3d"); }
    /// <summary>
    /// Counts requests whose URL starts with the bundle's path followed by a query string; the
    /// count covers every request since App.Start.
    /// </summary>
    static int Requests(string name) { return App.Server.Requests.Count(r => r.StartsWith("http://res.example/" + name + "_unity3d_android?")); }

    /// <summary>Runs one download of bundle name with a saved and a served MD5 list, until the saved list is replaced.</summary>
    static void Check(string name, string saved, string served, bool savedBundle)
    {
        // The saved and served arguments are comma-separated name=hash pairs in the form Md5
        // expects.
        var local = Path.Combine(App.Persistent, "VersionMD5_android.xml");
        File.WriteAllText(local, BundleTests.Md5(saved.Split(',')));
        // The app rewrites the saved list when a run finishes, so a changed write time is the
        // signal to stop waiting.
        var written = File.GetLastWriteTimeUtc(local);
        App.Serve("res.example/VersionMD5_android.xml", BundleTests.Md5(served.Split(',')));
        if (savedBundle) File.WriteAllText(Saved(name), "bundle x\n== " + name + "\n.\n");
        App.Serve("res.example/" + name + "_unity3d_android", "bundle x\n== " + name + "\n.\n");
        // Cleared so that each run shows afresh whether the bundle was instantiated.
        GloabalDataManager.instance_Qr_code_GO = null;
        DownLoadManager.Instance.DownLoadAssetBundleV2(new BaseDownLoad(name, AppLoadingBundleType.Common_GO_Bundle, AppRecongnizeType.ReadingQRCode));
        Assert.True(App.Run(() => File.GetLastWriteTimeUtc(local) != written));
        Assert.Equal(BundleTests.Md5(served.Split(',')), File.ReadAllText(local));
    }

    [Fact]
    public void Md5ListDecidesBetweenDownloadReuseAndDelete()
    {
        App.Start();
        // The hash changed from 1 to 2, so the bundle is downloaded (first request) and
        // instantiated.
        Check("b1", "b1=1,z=0", "b1=2,z=0", true);
        Assert.Equal(1, Requests("b1"));
        Assert.NotNull(GloabalDataManager.instance_Qr_code_GO);

        // The hash is unchanged, so the saved file is reused: the count stays at 1, yet the model
        // is made again.
        Check("b1", "b1=2,z=0", "b1=2,z=0", true);
        Assert.Equal(1, Requests("b1"));
        Assert.NotNull(GloabalDataManager.instance_Qr_code_GO);

        // Listed only on the server and not saved, so the bundle is downloaded and stored.
        Check("b2", "z=0", "b2=1,z=0", false);
        Assert.Equal(1, Requests("b2"));
        Assert.True(File.Exists(Saved("b2")));

        // Saved but no longer served, so the saved bundle is deleted, nothing is requested and no
        // model is made.
        Check("b3", "b3=1,z=0", "z=0", true);
        Assert.False(File.Exists(Saved("b3")));
        Assert.Equal(0, Requests("b3"));
        Assert.Null(GloabalDataManager.instance_Qr_code_GO);
    }

    [Fact]
    public void AFailedBundleDownloadOpensTheResourceError()
    {
        App.Start();
        // The list names gone, but no bundle file is served, so the request fails.
        App.Serve("res.example/VersionMD5_android.xml", BundleTests.Md5("gone=1"));
        DownLoadManager.Instance.DownLoadAssetBundleV2(new BaseDownLoad("gone", AppLoadingBundleType.Common_GO_Bundle, AppRecongnizeType.ReadingQRCode));
        Assert.True(App.Run(() => App.IsOpen<GarlaLia.ResErrorTipPage>()));
        Assert.False(File.Exists(Saved("gone")));

        // a failed update keeps the saved list, so the next check downloads the bundle again
        File.WriteAllText(Path.Combine(App.Persistent, "VersionMD5_android.xml"), BundleTests.Md5("gone=1"));
        File.WriteAllText(Saved("gone"), "bundle x\n== gone\n.\n");
        App.Serve("res.example/VersionMD5_android.xml", BundleTests.Md5("gone=2"));
        TinyTeam.UI.TTUIPage.ClosePage<GarlaLia.ResErrorTipPage>();
        DownLoadManager.Instance.DownLoadAssetBundleV2(new BaseDownLoad("gone", AppLoadingBundleType.Common_GO_Bundle, AppRecongnizeType.ReadingQRCode));
        Assert.True(App.Run(() => App.IsOpen<GarlaLia.ResErrorTipPage>()));
        // The request still fails while the bundle is unserved; two frames let the error handling
        // finish before the file is served.
        Engine.Frames(2);
        App.Serve("res.example/gone_unity3d_android", "bundle x\n== gone\n.\n");
        // The saved list still says gone=1 against the served 2, so this third run requests the
        // bundle again and succeeds, making three requests in all.
        DownLoadManager.Instance.DownLoadAssetBundleV2(new BaseDownLoad("gone", AppLoadingBundleType.Common_GO_Bundle, AppRecongnizeType.ReadingQRCode));
        Assert.True(App.Run(() => GloabalDataManager.instance_Qr_code_GO != null));
        Assert.Equal(3, Requests("gone"));
    }

    [Fact]
    public void AShirtModelDownloadedBeforeAnyShirtIsCaughtStaysHiddenUntilItsShirtIsFound()
    {
        App.Start();
        App.OpenAR();
        App.Serve("res.example/VersionMD5_android.xml", BundleTests.Md5("cat_t_2017=1"));
        App.Serve("res.example/cat_t_2017_unity3d_android", "bundle x\n== cat_t_2017\n.\n");
        // A T-shirt bundle for image target recognition, loaded while nothing is tracked, is
        // instantiated but left inactive.
        DownLoadManager.Instance.DownLoadAssetBundleV2(new BaseDownLoad("cat_t_2017", AppLoadingBundleType.Tshrit_TrackImage_Bundle, AppRecongnizeType.ReadingImageTarget));
        Assert.True(App.Run(() => GloabalDataManager.instance_Tshrit_GO != null));
        Assert.False(GloabalDataManager.instance_Tshrit_GO.activeSelf);

        // Once cat_t is in view, two frames are enough to show the model, and no second download
        // is made.
        Settings.Set("targets_in_view", "cat_t");
        Engine.Frames(2);
        Assert.True(GloabalDataManager.instance_Tshrit_GO.activeSelf);
        Assert.Equal(1, Requests("cat_t_2017"));
    }

    [Fact]
    public void DataXmlAddsEntriesByTypeAndAMatchBySubstringAddsNone()
    {
        App.Start();
        File.Delete(Path.Combine(App.Persistent, "data.xml"));
        // With no data.xml on disk the update returns false; after ReadXmlDataSet, the later
        // updates do write to data.xml.
        Assert.False(SaveDataSetting.UpdateXmlDataSet(new DatInfo(1, "setA"), "setA"));
        SaveDataSetting.ReadXmlDataSet();
        SaveDataSetting.UpdateXmlDataSet(new DatInfo(1, "setA"), "setA");
        SaveDataSetting.UpdateXmlDataSet(new DatInfo(0, "/data/setB.xml"), "setB");
        // Matching by the substring set returns true and puts setA2 where setA was, so the file
        // ends with two entries and no extra one.
        Assert.True(SaveDataSetting.UpdateXmlDataSet(new DatInfo(1, "setA2"), "set"));
        var doc = new XmlDocument(); doc.Load(Path.Combine(App.Persistent, "data.xml"));
        var entries = doc.SelectNodes("objects/dataSetName").Cast<XmlElement>().ToList();
        Assert.Equal(new[] { "setA2", "/data/setB.xml" }, entries.Select(e => e.GetAttribute("name")));
        Assert.Equal(new[] { "1", "0" }, entries.Select(e => e.GetAttribute("type")));
    }

    [Fact]
    public void AMissingDatasetFileIsOnlyLogged()
    {
        App.Start();
        bool called = false;
        var loader = new MultyLoadDataSet();
        loader.LoadDataSetCallbackAction += () => called = true;
        // For a path that does not exist, the callback is not called and only a log line is
        // written, with no error.
        loader.DeviceApplictionPathLoadDataSet("/no/such/set.xml", VuforiaUnity.StorageType.STORAGE_ABSOLUTE);
        Assert.False(called);
        Assert.True(Engine.Logged("dat file is not exit /no/such/set.xml"));
        Assert.Empty(App.Errors);
    }
}
