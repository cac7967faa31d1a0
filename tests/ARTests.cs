/*
 * Drives the AR page end to end: it opens the page from the navigation, has the camera see a QR
 * code through the "camera_frame" and "targets_in_view" settings, and checks what the decoder
 * thread, the download manager and the model controller do next. The decoder runs on a real
 * thread, so waits on it use App.RunReal with wall-clock limits, while other steps count simulated
 * frames or seconds. Every test begins with App.Start, which resets the app's static state, so the
 * tests do not depend on one another's order.
 */
using System.Linq;
using System.Reflection;
using GarlaLia;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class ARTests
{
    /// <summary>
    /// Finds the button by its child name under the AR page and fires its onClick directly, so the
    /// lookup throws if the page is not loaded or the child is renamed.
    /// </summary>
    static void Click(string button) { App.Page<ARUIPageView>().transform.Find(button).GetComponent<Button>().onClick.Invoke(); }
    /// <summary>
    /// True once the decoder thread has written its closing line to the engine log; used after Back
    /// or an abort to confirm the thread stopped.
    /// </summary>
    static bool ThreadEnded() { return Engine.Logged("线程结束"); }

    [Fact]
    public void ARPageStartsCameraAndDecoderScanRestartsAndBackReturnsHome()
    {
        App.Start();
        App.OpenAR();
        Assert.True(App.IsOpen<ARUIPageView>());
        Assert.True(App.IsOpen<ScanLineTipPage>());
        Assert.True(CameraDevice.Instance.IsStarted);
        Assert.True(QRCodeTrackableEventHandler.IsOpenRecogniseQRImg);
        // The decoder starts on its own thread, so this polls in real time for up to two seconds
        // instead of counting frames.
        Assert.True(App.RunReal(() => Engine.Logged("进入解码线程"), 2));

        TinyTeam.UI.TTUIPage.ClosePage<ScanLineTipPage>();
        // Set beforehand so the assertion below shows that pressing scan clears it.
        GloabalDataManager.isDownLoading = true;
        Click("SCAN_BTN");
        Assert.True(App.IsOpen<ScanLineTipPage>());
        Assert.False(GloabalDataManager.isDownLoading);
        Assert.True(Engine.Logged("[Audio] Play scan"));

        Click("Back_BTN");
        Assert.False(App.IsOpen<ARUIPageView>());
        Assert.False(App.IsOpen<ScanLineTipPage>());
        Assert.True(App.IsOpen<HomeView>());
        Assert.True(App.IsOpen<NavigationView>());
        Assert.False(CameraDevice.Instance.IsStarted);
        // Leaving the page also ends the decoder thread, which is checked in real time.
        Assert.True(App.RunReal(ThreadEnded, 2));
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void AQrCodeInViewIsDecodedSortedAndStopsScanningBeforeTheDownload()
    {
        App.Start();
        App.OpenAR();
        // Writes a QR image holding this URL as the camera frame; marking the QR image target as
        // in view then lets its handler start decoding that frame.
        App.CameraSeesQr("http://qr.example/a1.html");
        Settings.Set("targets_in_view", "QRCodeImageTarget");
        Engine.Frame();
        Assert.True(QRCodeTrackableEventHandler.isCatchQRImag);

        // Within five real seconds the decoded text must lead to a fetch of the MD5 list and a
        // vibration, which shows that decoding, sorting and the start of the download all ran.
        Assert.True(App.RunReal(() => App.Server.Requests.Any(r => r.StartsWith("http://res.example/VersionMD5_android.xml")) && Engine.Logged("[Handheld] Vibrate"), 5));
        // The id taken from the URL (a1 from a1.html) becomes the name of the bundle to download.
        Assert.Equal("a1", GloabalDataManager.baseDownloadingInfo.Down_load_url_name);
        // The success flag is cleared again and the scan page is closed before the download, so
        // scanning does not go on meanwhile.
        Assert.False(GloabalDataManager.IsDecodsuccesse);
        Assert.False(App.IsOpen<ScanLineTipPage>());
        Assert.True(Engine.Logged("[Audio] Play qr_code"));
        Assert.True(App.RunReal(ThreadEnded, 2));
    }

    /// <summary>
    /// Shared setup: serves model w123, scans its QR URL and waits up to ten real seconds for the
    /// instantiated model's static_4Dweb_item child to become active, then runs one more simulated
    /// second; returns the model's root transform.
    /// </summary>
    static Transform LoadModelByQr()
    {
        App.Start();
        ModelTests.ServeModel("w123");
        App.OpenAR();
        App.CameraSeesQr("http://qr.example/w123.html");
        Settings.Set("targets_in_view", "QRCodeImageTarget");
        Assert.True(App.RunReal(() => GloabalDataManager.instance_Qr_code_GO != null && GloabalDataManager.instance_Qr_code_GO.transform.Find("static_4Dweb_item").gameObject.activeSelf, 10));
        Engine.RunSeconds(1f);
        return GloabalDataManager.instance_Qr_code_GO.transform;
    }

    [Fact]
    public void LosingTheQrTargetMovesTheModelToTheCameraAndFindingItAgainBringsItBack()
    {
        var model = LoadModelByQr();
        var frame = GameObject.Find("QRCodeImageTarget/frame");
        var arCamera = VuforiaController.Instance.transform;
        var shadow = GameObject.Find("ShadowPlane");

        // An empty list means no target is tracked on the next frame.
        Settings.Set("targets_in_view", "");
        Engine.Frame();
        Assert.False(frame.GetComponent<MeshRenderer>().enabled);
        Assert.False(frame.GetComponent<BoxCollider>().enabled);
        Assert.False(shadow.activeSelf);
        Engine.RunSeconds(1.2f);
        // After 1.2 seconds without the target, the model has moved down to y = -150 and the AR
        // camera is pitched to about 90 degrees.
        Assert.Equal(-150f, model.position.y, 2);
        Assert.InRange(arCamera.eulerAngles.x, 89.5f, 90.5f);

        Settings.Set("targets_in_view", "QRCodeImageTarget");
        Engine.RunSeconds(1f);
        Assert.True(frame.GetComponent<MeshRenderer>().enabled);
        Assert.True(shadow.activeSelf);
        Assert.Equal(Vector3.zero, model.position);

        // Unity reports euler angles in the range 0 to 360, so a pitch of -90 reads back as 270; a
        // loss of 0.1 seconds followed by a refind must leave that pitch in place.
        arCamera.eulerAngles = new Vector3(-90, 0, 0);
        Settings.Set("targets_in_view", "");
        Engine.RunSeconds(0.1f);
        Settings.Set("targets_in_view", "QRCodeImageTarget");
        Engine.RunSeconds(1f);
        Assert.Equal(270f, arCamera.eulerAngles.x, 1);
    }

    [Fact]
    public void TouchesRotateScaleAndDragTheShownModel()
    {
        var model = LoadModelByQr();
        // One moved touch with a horizontal delta, together with the Mouse X axis, turns the model
        // about its y axis to 295 degrees in a single frame.
        Engine.SetAxis("Mouse X", 1f);
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(600, 800), deltaPosition = new Vector2(100, 0) });
        Engine.Frame();
        Assert.Equal(295f, model.eulerAngles.y, 1);

        // A second finger that begins while the first is stationary starts a pinch 200 pixels
        // apart; moving the fingers to 400 and 740 widens the gap to 340, and the model scale
        // becomes 1.5.
        Engine.SetTouches(new Touch { phase = TouchPhase.Stationary, position = new Vector2(400, 800) }, new Touch { phase = TouchPhase.Began, position = new Vector2(600, 800) });
        Engine.Frame();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(400, 800) }, new Touch { phase = TouchPhase.Moved, position = new Vector2(740, 800) });
        Engine.Frame();
        Assert.Equal(1.5f, model.localScale.x, 3);
        // Clears all touches so the pinch ends before the drag case.
        Engine.SetTouches();

        Settings.Set("targets_in_view", "");
        Engine.RunSeconds(1f);
        var before = model.position;
        // With the target lost, two fingers moving together by (10, 20) pixels shift the model by
        // (1, 0, 2): the screen x and y deltas become world x and z at one tenth.
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(400, 800), deltaPosition = new Vector2(10, 20) },
                          new Touch { phase = TouchPhase.Moved, position = new Vector2(600, 800), deltaPosition = new Vector2(10, 20) });
        Engine.Frame();
        Assert.Equal(before + new Vector3(1, 0, 2), model.position);
    }

    /// <summary>
    /// Calls the private GetExtractionUrlInfo of the ZxingQRManager singleton through reflection,
    /// as if the decoder had just read this text.
    /// </summary>
    static object Sort(string text)
    {
        var m = typeof(ZxingQRManager).GetMethod("GetExtractionUrlInfo", BindingFlags.Instance | BindingFlags.NonPublic);
        return m.Invoke(ZxingQRManager.Instance, new object[] { text });
    }

    /// <summary>
    /// Each case pairs a decoded text with what it leaves in GloabalDataManager: the download name
    /// and bundle type (null when no download info is made), the web id and the Lua head. In these
    /// cases, x ids padded with zeros and ids starting with a give ordinary track image bundles,
    /// h12 gives the QR code type, w and p ids go to the web id, x12 gives nothing, and an id query
    /// on another host sets the Lua head.
    /// </summary>
    [Theory]
    [InlineData("http://qr.example/x0000000a.html", "a", "FitOrdinary_TrackImage_Bundle", "", null)]
    [InlineData("http://qr.example/x0000000h.html", "h", "FitOrdinary_TrackImage_Bundle", "", null)]
    [InlineData("http://qr.example/a12.html", "a12", "FitOrdinary_TrackImage_Bundle", "", null)]
    [InlineData("http://qr.example/h12.html", "h12", "FitQrCode_TrackImage_Bundle", "", null)]
    [InlineData("http://qr.example/w12.html", null, null, "w12", null)]
    [InlineData("http://qr.example/p12.html", null, null, "p12", null)]
    [InlineData("http://qr.example/x12.html", null, null, "", null)]
    [InlineData("http://other.example/?id=cubeE_id", null, null, "", "cube")]
    public void DecodedTextIsSortedByItsId(string text, string bundle, string type, string webId, string luaId)
    {
        App.Start();
        Sort(text);
        var info = GloabalDataManager.baseDownloadingInfo;
        // info may be null; the null-conditional then makes both compared values null.
        Assert.Equal(bundle, info?.Down_load_url_name);
        Assert.Equal(type, info?.bundleType.ToString());
        Assert.Equal(webId, GloabalDataManager.dealOrginalUrl);
        Assert.Equal(luaId, GloabalDataManager._urlLuaInfo?.mainUrlHead);
    }

    [Fact]
    public void AFrameWithoutACodeKeepsScanningUntilTheDecoderIsAborted()
    {
        App.Start();
        App.OpenAR();
        // A new 240 by 240 texture holds no code, so the decoder never succeeds on this frame.
        var blank = System.IO.Path.Combine(App.Dir, "blank.png");
        System.IO.File.WriteAllBytes(blank, new Texture2D(240, 240).EncodeToPNG());
        Settings.Set("camera_frame", blank);
        Settings.Set("targets_in_view", "QRCodeImageTarget");
        // Expected to time out: for 1.5 real seconds no decode succeeds and the thread does not
        // end on its own, and the scan page stays up.
        Assert.False(App.RunReal(() => GloabalDataManager.IsDecodsuccesse || ThreadEnded(), 1.5f));
        Assert.True(App.IsOpen<ScanLineTipPage>());

        // Only this explicit abort ends the thread, and the success flag stays false.
        ARManager.Instance.AbortDecodeQR();
        Assert.True(App.RunReal(ThreadEnded, 2));
        Assert.False(GloabalDataManager.IsDecodsuccesse);
    }
}
