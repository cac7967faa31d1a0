/*
 * Drives the app through its Kudan-based SLAM display flow with a stub engine, server and
 * settings, and checks scenes, open pages, button visibility and tracker state after simulated
 * frames. Both tests start the app, serve model m0001, set the URL and show type on
 * GloabalDataManager and call DownLoad4Dweb, in that order, then wait for TargetPanel to appear.
 * Settings keys feed simulated device state such as floor position, lost tracking and targets in
 * view. Engine.Frames or RunSeconds follows each action so queued work runs before the assertions.
 */
using System.Linq;
using GarlaLia;
using Kudan.AR;
using MelroliaEmnu;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SlamTests
{
    /// <summary>
    /// Looks the name up under the open ARUIPageView's transform, so it works only while that page
    /// is open and the name resolves from that transform.
    /// </summary>
    static GameObject Button(string name) { return App.Page<ARUIPageView>().transform.Find(name).gameObject; }
    /// <summary>
    /// Invokes the Button's onClick listeners directly instead of going through input events, so
    /// the ARUIPageView must already be open.
    /// </summary>
    static void Click(string name) { Button(name).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void SlamScenePlacesTheModelOnTheFloorAndBackReturnsToMainApp()
    {
        App.Start();
        ModelTests.ServeModel("m0001");
        Settings.Set("kudan_floor_position", "0,-100,300");
        GloabalDataManager.dealOrginalUrl = "m0001";
        GloabalDataManager._modeShowType = ModelShowType.SlamScene_Display;
        DownLoadManager.Instance.DownLoad4Dweb();
        // Two frames pass so the scene load and page changes take effect before the scene and UI
        // assertions.
        Engine.Frames(2);
        Assert.Equal("SlamScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(ARUIType.KudanUI, GloabalDataManager._arUIType);
        Assert.False(App.IsOpen<HomeView>());
        Assert.True(App.IsOpen<ARUIPageView>());
        Assert.True(App.IsOpen<KudanARTxtTipPage>());

        // App.Run polls until TargetPanel exists; by then the tip page is expected to be closed
        // and the model to sit under ModelParent with a container child.
        Assert.True(App.Run(() => GameObject.Find("TargetPanel") != null));
        var panel = GameObject.Find("TargetPanel");
        var model = GloabalDataManager.instance_Qr_code_GO;
        Assert.False(App.IsOpen<KudanARTxtTipPage>());
        Assert.Equal("ModelParent", model.transform.parent.name);
        Assert.Equal("container", model.transform.GetChild(0).name);
        Assert.NotNull(model.GetComponent<MarkerlessTransformDriver>());
        Assert.IsType<TrackingMethodMarkerless>(SlamController.Instance._kudanTracker.CurrentTrackingMethod);
        // The expected panel position matches kudan_floor_position in x and z and is 25 lower in
        // y.
        Assert.Equal(new Vector3(0, -125, 300), panel.transform.position);
        // Put_BTN is checked only after 0.2 seconds, so its activation is expected to lag the
        // panel's appearance.
        Engine.RunSeconds(0.2f);
        Assert.True(Button("Put_BTN").activeSelf);

        Click("Put_BTN");
        Engine.Frames(2);
        Assert.True(SlamController.Instance._kudanTracker.ArbiTrackIsTracking());
        Assert.True(model.activeInHierarchy);
        Assert.True(model.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(panel.activeSelf);
        Assert.True(Button("RePut_BTN").activeSelf);
        Assert.False(Button("Put_BTN").activeSelf);

        Click("RePut_BTN");
        Engine.Frames(2);
        Assert.False(SlamController.Instance._kudanTracker.ArbiTrackIsTracking());
        Assert.True(panel.activeSelf);
        Assert.True(Button("Put_BTN").activeSelf);

        // Placing again before kudan_track_lost is set means the lost-tracking path starts from an
        // active ArbiTrack state; the 0.3 seconds let the UI return to the placing state.
        Click("Put_BTN");
        Engine.Frames(2);
        Settings.Set("kudan_track_lost", "true");
        Engine.RunSeconds(0.3f);
        Assert.True(panel.activeSelf);
        Assert.True(Button("Put_BTN").activeSelf);
        Assert.False(Button("RePut_BTN").activeSelf);

        // Back must switch to MainApp, restore the Vuforia UI type and reopen the home pages with
        // no errors logged.
        Click("Back_BTN");
        Engine.Frames(2);
        Assert.Equal("MainApp", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(ARUIType.VuforiaUI, GloabalDataManager._arUIType);
        Assert.True(App.IsOpen<HomeView>());
        Assert.True(App.IsOpen<NavigationView>());
        Assert.NotNull(MainProgramController.Instance);
        Assert.Empty(App.Errors);

        // After the SLAM round trip, reopening AR must find all three Vuforia image targets
        // enabled again.
        App.OpenAR();
        Assert.True(App.IsOpen<ARUIPageView>());
        foreach (var target in new[] { "QRCodeImageTarget", "fairy_t", "cat_t" })
            Assert.True(GameObject.Find(target).GetComponent<Vuforia.ImageTargetBehaviour>().enabled);
        // Clearing requests first means the later check sees only requests caused by this QR scan;
        // RunReal is given a limit of 5.
        App.Server.ClearRequests();
        App.CameraSeesQr("http://qr.example/a1.html");
        Settings.Set("targets_in_view", "QRCodeImageTarget");
        Assert.True(App.RunReal(() => App.Server.Requests.Any(r => r.StartsWith("http://res.example/VersionMD5_android.xml")), 5));
        Assert.Equal("a1", GloabalDataManager.baseDownloadingInfo.Down_load_url_name);
        Assert.Empty(App.Errors);

        // The in-view targets are emptied before leaving, then the SLAM flow is entered a second
        // time to confirm it still loads from MainApp.
        Settings.Set("targets_in_view", "");
        Click("Back_BTN");
        GloabalDataManager.dealOrginalUrl = "m0001";
        GloabalDataManager._modeShowType = ModelShowType.SlamScene_Display;
        DownLoadManager.Instance.DownLoad4Dweb();
        // One combined condition, because the panel, the model instance and its reparenting are
        // polled together until all hold.
        Assert.True(App.Run(() => GameObject.Find("TargetPanel") != null && GloabalDataManager.instance_Qr_code_GO != null && GloabalDataManager.instance_Qr_code_GO.transform.parent.name == "ModelParent"));
        Assert.Equal("SlamScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void FloorPanelScalesBetweenTenAndTwentyFiveAndShowsOnlyWhileTheModelIsHidden()
    {
        App.Start();
        ModelTests.ServeModel("m0001");
        GloabalDataManager.dealOrginalUrl = "m0001";
        GloabalDataManager._modeShowType = ModelShowType.SlamScene_Display;
        DownLoadManager.Instance.DownLoad4Dweb();
        Assert.True(App.Run(() => GameObject.Find("TargetPanel") != null));
        var panel = GameObject.Find("TargetPanel").transform;

        // One stationary touch and one Began touch 200 pixels apart start the pinch; later frames
        // move the second touch to 700, 1300 and 300 pixels apart, and the scale is expected to
        // stay 20.
        Engine.SetTouches(new Touch { phase = TouchPhase.Stationary, position = new Vector2(300, 800) }, new Touch { phase = TouchPhase.Began, position = new Vector2(500, 800) });
        Engine.Frame();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(300, 800) }, new Touch { phase = TouchPhase.Moved, position = new Vector2(1000, 800) });
        Engine.Frame();
        Assert.Equal(20f, panel.localScale.x, 3);
        Assert.Equal(20f, panel.localScale.z, 3);
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(300, 800) }, new Touch { phase = TouchPhase.Moved, position = new Vector2(1600, 800) });
        Engine.Frame();
        Assert.Equal(20f, panel.localScale.x, 3);
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(300, 800) }, new Touch { phase = TouchPhase.Moved, position = new Vector2(600, 800) });
        Engine.Frame();
        Assert.Equal(20f, panel.localScale.x, 3);
        // With no arguments, all touches are cleared so later frames see no pinch.
        Engine.SetTouches();

        // Switching the tracker to a null method while the model is unplaced is expected to hide
        // the panel without setting isLoseTract.
        SlamController.Instance._kudanTracker.ChangeTrackingMethod(null);
        Engine.Frame();
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(SlamController.Instance.isLoseTract);
    }
}
