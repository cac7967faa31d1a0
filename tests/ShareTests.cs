/*
 * Tests for taking and sharing photos, recording video and the ShareSDK callbacks. Dcim is the
 * gallery folder the photo is saved to, four levels above App.Persistent. The photo test covers
 * both AR UI types and both platforms. Other tests check the share URLs built for model and person
 * ids, and the log line each callback writes.
 */
using System.Collections;
using System.IO;
using System.Linq;
using cn.sharesdk.unity3d;
using GarlaLia;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShareTests
{
    static void Click(TinyTeam.UI.TTUIPage page, string button) { page.transform.Find(button).GetComponent<Button>().onClick.Invoke(); }
    /// <summary>
    /// GetFullPath resolves the ".." steps so the path can be compared with the saved file's name
    /// and with the shared path.
    /// </summary>
    static string Dcim { get { return Path.GetFullPath(Path.Combine(App.Persistent, "../../../../DCIM/MELNOVEX")); } }

    [Fact]
    public void PhotoIsCapturedInBothModesPreviewedAndSharedAsAJpg()
    {
        App.Start();
        Settings.Set("screen_width", "320");
        Settings.Set("screen_height", "480");
        App.OpenAR();
        Click(App.Page<ARUIPageView>(), "Photo_BTN");
        var photo = App.Page<PhotoViewPage>();
        Assert.True(photo.isActive());
        Assert.True(Engine.Logged("[Audio] Play cut"));
        var raw = photo.transform.Find("Frame/RawImage").GetComponent<RawImage>();
        // The preview texture takes the screen width set above, and the saved JPEG's decoded
        // height matches the screen height.
        Assert.Equal(320, raw.texture.width);
        Engine.RunSeconds(0.5f);
        Assert.Equal(Vector3.one, photo.transform.Find("Frame").localScale);

        Click(photo, "Frame/Share");
        Assert.False(photo.isActive());
        var jpg = Assert.Single(Directory.GetFiles(Dcim));
        Assert.StartsWith("MelroliaCode_", Path.GetFileName(jpg));
        // The file name is built from a time but must contain no colon.
        Assert.DoesNotContain(":", Path.GetFileName(jpg));
        var image = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(jpg));
        Assert.Equal(480, image.Height);
        var shared = (string)ShareSdkHandleManager.ssdk.LastShown.GetContent()["imagePath"];
        // The path given to the share call must be the same file that was written to the gallery.
        Assert.Equal(jpg, Path.GetFullPath(shared));
        Assert.Equal(ContentType.Image, ShareSdkHandleManager.ssdk.LastShown.GetContent()["shareType"]);
        // On Android the saved photo is reported to the media scanner through the Java bridge.
        Assert.True(Engine.Logged("com.ryanwebb.androidscreenshot.MainActivity.scanMedia(" + shared + ")"));
        Assert.True(Engine.Logged("cancel !"));

        File.Delete(jpg);
        GloabalDataManager._arUIType = ARUIType.KudanUI;
        TinyTeam.UI.TTUIPage.ShowPage<PhotoViewPage>();
        // With the other UI type, the AR page is hidden and the frame starts at zero scale while
        // the capture takes place. Three frames later the AR page returns and the preview shows
        // GetCutImg.
        Assert.False(App.IsOpen<ARUIPageView>());
        Assert.Equal(Vector3.zero, photo.transform.Find("Frame").localScale);
        Engine.Frames(3);
        Assert.True(App.IsOpen<ARUIPageView>());
        Assert.Same(AppUIManager.Instance.GetCutImg(), raw.texture);
        Click(photo, "Frame/Share");
        // The earlier photo was deleted, so a single file means this share saved exactly one new
        // photo.
        Assert.Single(Directory.GetFiles(Dcim));

        TinyTeam.UI.TTUIPage.ShowPage<PhotoViewPage>();
        Engine.Frames(3);
        Click(photo, "Frame/CancelShare");
        Assert.False(photo.isActive());
        // Cancelling closes the page without saving another photo.
        Assert.Single(Directory.GetFiles(Dcim));

        Settings.Set("platform", "IPhonePlayer");
        int scans = Engine.Logs.Count(l => l.message.Contains("scanMedia"));
        TinyTeam.UI.TTUIPage.ShowPage<PhotoViewPage>();
        Engine.Frames(3);
        Click(photo, "Frame/Share");
        Assert.False(photo.isActive());
        // On iPhone the photo is shared without a media scan, so the scan count does not change.
        Assert.Equal(scans, Engine.Logs.Count(l => l.message.Contains("scanMedia")));
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void VideoCountsMinutesAndSecondsAndStopOpensTheRecordersShareScreen()
    {
        App.Start();
        App.OpenAR();
        var ar = App.Page<ARUIPageView>();
        Click(ar, "Video_BTN");
        Click(ar, "Recording_BTN");
        // While the recorder is unavailable, pressing Video and then Recording never reaches the
        // share screen.
        Assert.False(Engine.Logged("[ShareREC] share screen"));

        Settings.Set("sharerec_available", "true");
        Click(ar, "Video_BTN");
        Assert.True(Engine.Logged("[ShareREC] start recorder"));
        Assert.True(Engine.Logged("============== onStarted"));
        Assert.True(ar.transform.Find("Recording_BTN").gameObject.activeSelf);
        Assert.False(ar.transform.Find("Photo_BTN").gameObject.activeSelf);
        var text = App.Page<RecordingTimeViewPage>().transform.Find("Text").GetComponent<Text>();
        Engine.RunSeconds(65f);
        // The timer shows minutes.seconds, so 65 s reads 01.05.
        Assert.Equal("01.05", text.text);

        Click(ar, "Recording_BTN");
        Assert.False(App.IsOpen<RecordingTimeViewPage>());
        Assert.Equal("00.00", text.text);
        Assert.True(ar.transform.Find("SCAN_BTN").gameObject.activeSelf);
        Assert.True(ar.transform.Find("Photo_BTN").gameObject.activeSelf);
        Assert.False(ar.transform.Find("Recording_BTN").gameObject.activeSelf);
        Assert.True(Engine.Logged("[ShareREC] share screen: 4VALROVIA MelroliaCode"));
        // Stopping also sets a score attribute on the recording before the share screen opens.
        Assert.Equal("5000", cn.sharerec.ShareREC.CustomAttrs["score"]);
        Assert.True(Engine.Logged("============== I am BACK!!!!"));
        Assert.Empty(App.Errors);
    }

    static ShareContent Shared(PlatformType platform) { return ShareSdkHandleManager.ssdk.LastShown.GetCustomContent(platform); }

    [Fact]
    public void ShareSendsTheModelsViewAndThumbnailUrlsForNormalAndPersonIds()
    {
        App.Start();
        App.OpenAR();
        var ar = App.Page<ARUIPageView>();
        Click(ar, "Share_BTN");
        // Before any model is loaded, Share shows nothing.
        Assert.Null(ShareSdkHandleManager.ssdk.LastShown);

        ModelTests.ServeModel("m0001");
        GloabalDataManager.dealOrginalUrl = "m0001";
        DownLoadManager.Instance.DownLoad4Dweb();
        Assert.True(App.Run(() => GloabalDataManager._FourDwebData != null));
        Click(ar, "Share_BTN");
        // For a normal id, the page URL carries the model uuid and the thumbnail path carries the
        // id under AR.
        Assert.Equal("http://www.modelsite.example/view.html?m=uuid-0001", Shared(PlatformType.WeChat).GetContent()["url"]);
        Assert.Equal("http://model3d.modelsite.example/AR/m0001/QRCode/m0001_thumb.png", Shared(PlatformType.QQ).GetContent()["imageUrl"]);
        Assert.Equal(ContentType.Webpage, Shared(PlatformType.QQ).GetContent()["shareType"]);

        DownLoadManager.Instance.DestoryInstanceGameObject();
        App.Serve("models.example/head/p9/meta.txt", ModelTests.Meta);
        App.Serve("models.example/head/p9/p9_android_v2.unity3d", ModelTests.Bundle);
        GloabalDataManager.dealOrginalUrl = "p9";
        DownLoadManager.Instance.DownLoad4Dweb();
        Assert.True(App.Run(() => GloabalDataManager._FourDwebData != null));
        Click(ar, "Share_BTN");
        // For a person id, both the page and the thumbnail sit under head and use the id rather
        // than the uuid.
        Assert.Equal("http://model3d.modelsite.example/head/headModel.html?m=p9", Shared(PlatformType.WeChat).GetContent()["titleUrl"]);
        Assert.Equal("http://model3d.modelsite.example/head/p9/QRCode/p9_thumb.png", Shared(PlatformType.WeChat).GetContent()["imageUrl"]);
    }

    [Fact]
    public void ShareHandlersPrintSuccessFailureAndCancel()
    {
        App.Start();
        var sdk = ShareSdkHandleManager.ssdk;
        sdk.shareHandler(1, ResponseState.Success, PlatformType.WeChat, new Hashtable { { "id", 7 } });
        // A successful callback logs its result table as JSON. A failure logs the stack and
        // message, and a cancel logs a fixed text.
        Assert.True(Engine.Logged("{\"id\":7}"));
        sdk.authHandler(2, ResponseState.Fail, PlatformType.QQ, new Hashtable { { "stack", "s1" }, { "msg", "m1" } });
        Assert.True(Engine.Logged("fail! throwable stack = s1; error msg = m1"));
        sdk.followFriendHandler(3, ResponseState.Cancel, PlatformType.QQ, null);
        Assert.True(Engine.Logged("cancel !"));
        sdk.showUserHandler(4, ResponseState.Success, PlatformType.QQ, new Hashtable());
        Assert.True(Engine.Logged("Get userInfo success !Platform :QQ"));
        sdk.getFriendsHandler(5, ResponseState.Success, PlatformType.QQ, new Hashtable { { "n", 2 } });
        Assert.True(Engine.Logged("{\"n\":2}"));
    }
}
