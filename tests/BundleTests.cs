/*
 * Runs whole bundle downloads with the files the server and the app's folders would hold, and
 * checks what the app builds from them: the instantiated model, its stored copy, the data.xml
 * entry, and the Vuforia image targets with their handlers. Md5 and Bundle build the served MD5
 * list and bundle text, and Dataset writes a Vuforia dataset XML. The third test uses App.Fresh
 * instead of App.Start so that data.xml can be written before the scene loads.
 */
using System.IO;
using System.Linq;
using System.Xml;
using MelroliaEmnu;
using Stubs;
using UnityEngine;
using Vuforia;
using Xunit;

public class BundleTests
{
    /// <summary>
    /// Builds an MD5 list from name=hash pairs: for example "a1=111" gives one File element with
    /// FileName a1_unity3d_android and MD5 111. An entry without = throws on p[1].
    /// </summary>
    public static string Md5(params string[] entries)
    {
        return "<files>" + string.Concat(entries.Select(e => { var p = e.Split('='); return "<File FileName=\"" + p[0] + "_unity3d_android\" MD5=\"" + p[1] + "\" Size=\"1\"/>"; })) + "</files>";
    }
    /// <summary>
    /// Bundle text with one object named after the asset and a child body carrying a 1 by 1 by 1
    /// mesh.
    /// </summary>
    static string Bundle(string asset) { return "bundle " + asset + "_unity3d_android\n== " + asset + "\n.\nbody | MeshRenderer size=(1,1,1)\n"; }
    /// <summary>
    /// Writes a dataset XML with one image target of size 1 by 1 per name, creating the folder
    /// first.
    /// </summary>
    static void Dataset(string path, params string[] targets)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "<QCARConfig><Tracking>" + string.Concat(targets.Select(t => "<ImageTarget name=\"" + t + "\" size=\"1 1\"/>")) + "</Tracking></QCARConfig>");
    }
    static string Saved(string name) { return Path.Combine(App.Persistent, name + "_unity3d_android.unity3d"); }
    static int BundleRequests(string name) { return App.Server.Requests.Count(r => r.StartsWith("http://res.example/" + name + "_unity3d_android?")); }
    static void Download(string name, AppLoadingBundleType type)
    {
        DownLoadManager.Instance.DownLoadAssetBundleV2(new BaseDownLoad(name, type, AppRecongnizeType.ReadingQRCode));
    }

    [Fact]
    public void BundleDownloadsWithItsDatasetThenIsReusedWhileItsMd5IsUnchanged()
    {
        App.Start();
        // The dataset for a1 is placed in StreamingAssets/QCAR under the bundle's name.
        Dataset(Path.Combine(App.Dir, "StreamingAssets", "QCAR", "a1.xml"), "a1");
        App.Serve("res.example/VersionMD5_android.xml", Md5("a1=111"));
        App.Serve("res.example/a1_unity3d_android", Bundle("a1"));
        Engine.Frames(3);

        Download("a1", AppLoadingBundleType.FitOrdinary_TrackImage_Bundle);
        var savedMd5 = Path.Combine(App.Persistent, "VersionMD5_android.xml");
        // Waits until the bundle is stored and the saved MD5 list has been rewritten to include
        // it.
        Assert.True(App.Run(() => File.Exists(Saved("a1")) && File.ReadAllText(savedMd5).Contains("a1_unity3d_android")));
        var model = GloabalDataManager.instance_Qr_Track_GO;
        Assert.Equal("a1", model.name);
        Assert.NotNull(model.GetComponent<ShowModleController>());
        // The mesh child is moved to layer 9.
        Assert.Equal(9, model.transform.Find("body").gameObject.layer);
        // A positive CacheData preference shows the download was recorded.
        Assert.True(PlayerPrefs.GetInt("CacheData") > 0);
        var data = new XmlDocument(); data.Load(Path.Combine(App.Persistent, "data.xml"));
        // The dataset is recorded in data.xml under its bare name with type 1.
        Assert.Equal("1", ((XmlElement)data.SelectSingleNode("objects/dataSetName[@name='a1']")).GetAttribute("type"));
        // Exactly one image target named a1 exists, built from the dataset with its own handler;
        // the QR target remains, and no fairy_t target is found.
        var target = Object.FindObjectsOfType<ImageTargetBehaviour>().Single(t => t.TrackableName == "a1");
        Assert.Equal("a1", target.name);
        Assert.NotNull(target.GetComponent<MelroliaImageTrackableEventHandler>());
        Assert.False(GameObject.Find("QRCodeImageTarget") == null);
        Assert.Null(GameObject.Find("fairy_t"));
        Assert.Equal(1, BundleRequests("a1"));

        // After the instance is destroyed, a second download of a1 reuses the stored bundle: the
        // model comes back with no new request.
        DownLoadManager.Instance.DestoryInstanceGameObject();
        Download("a1", AppLoadingBundleType.FitOrdinary_TrackImage_Bundle);
        Assert.True(App.Run(() => GloabalDataManager.instance_Qr_Track_GO != null));
        Assert.Equal(1, BundleRequests("a1"));
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void AShirtFoundDownloadsItsBundleOnceAndHidesTheOtherTargets()
    {
        App.Start();
        App.Serve("res.example/VersionMD5_android.xml", Md5("fairy_t_2017=1"));
        App.Serve("res.example/fairy_t_2017_unity3d_android", Bundle("fairy_t_2017"));
        App.OpenAR();
        var shirt = GameObject.Find("fairy_t").transform;
        // Adds a drum_t image target from prefab text and tracks it for two frames, so the shirt
        // found next is not the first target seen.
        Object.Instantiate(PrefabText.ParsePrefab(". | ImageTargetBehaviour m_TrackableName=drum_t | MelroliaTshritImageTrackableEventHandler tshrit_Type=Drum_Black_T\n", "drum_t"));
        Settings.Set("targets_in_view", "drum_t");
        Engine.Frames(2);

        // Finding fairy_t downloads fairy_t_2017 and shows its model; meanwhile the scan page
        // closes, cat_t is no longer found, and shirt recognition is switched off.
        Settings.Set("targets_in_view", "fairy_t");
        Assert.True(App.Run(() => GloabalDataManager.instance_Tshrit_GO != null && File.Exists(Saved("fairy_t_2017"))));
        Assert.True(shirt.Find("frame").GetComponent<MeshRenderer>().enabled);
        Assert.True(GloabalDataManager.instance_Tshrit_GO.activeSelf);
        Assert.False(App.IsOpen<GarlaLia.ScanLineTipPage>());
        Assert.Null(GameObject.Find("cat_t"));
        Assert.False(MelroliaTshritImageTrackableEventHandler.isCanRecongnizeTshritImg);

        // Losing the shirt hides its frame, and finding it again over five frames does not fetch
        // the bundle a second time.
        Settings.Set("targets_in_view", "");
        Engine.Frame();
        Assert.False(shirt.Find("frame").GetComponent<MeshRenderer>().enabled);
        Settings.Set("targets_in_view", "fairy_t");
        Engine.Frames(5);
        Assert.Equal(1, BundleRequests("fairy_t_2017"));
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void DatasetsListedInDataXmlLoadAtStartAndTheControllerHidesOrShowsTheirTargets()
    {
        // data.xml names set_a by bare name with type 1 and set_b by absolute path with type 0,
        // and it is written before MainApp loads.
        App.Fresh();
        Dataset(Path.Combine(App.Dir, "StreamingAssets", "QCAR", "set_a.xml"), "a_target");
        var setB = Path.Combine(App.Dir, "sets", "set_b.xml");
        Dataset(setB, "b_target");
        Directory.CreateDirectory(App.Persistent);
        File.WriteAllText(Path.Combine(App.Persistent, "data.xml"), "<objects><dataSetName name=\"set_a\" type=\"1\"/><dataSetName name=\"" + setB + "\" type=\"0\"/></objects>");
        Engine.LoadScene("MainApp");
        // The saved MD5 list appearing marks the start-up check as done; ten more frames let the
        // datasets load.
        Assert.True(App.Run(() => File.Exists(Path.Combine(App.Persistent, "VersionMD5_android.xml"))));
        Engine.Frames(10);

        var a = GameObject.Find("a_target");
        var b = GameObject.Find("b_target");
        // Every target from either dataset gets the same three components.
        foreach (var t in new[] { a, b })
        {
            Assert.NotNull(t.GetComponent<MelroliaImageTrackableEventHandler>());
            Assert.NotNull(t.GetComponent<TurnOffBehaviour>());
            Assert.NotNull(t.GetComponent<TrackImageListenner>());
        }
        Assert.True(TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive);

        // Hiding everything but a_target deactivates b_target and disables its
        // ImageTargetBehaviour; showing all turns both back on.
        VuforiaController.Instance.SendActionListenerHide("a_target");
        Assert.True(a.activeSelf);
        Assert.False(b.activeSelf);
        Assert.False(b.GetComponent<ImageTargetBehaviour>().enabled);
        VuforiaController.Instance.SendActionListenerAllShow();
        Assert.True(b.activeSelf);
        Assert.True(b.GetComponent<ImageTargetBehaviour>().enabled);
        Assert.Empty(App.Errors);
    }
}
