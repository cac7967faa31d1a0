/*
 * Tests for the settings page, the tip pages and the download bar. Click presses a named button on
 * a page, and Toasts counts the log entries the toast helper writes, so the change in that count
 * shows whether a toast appeared. Serving NewVersion makes the server report a newer version, and
 * without it the version check finds no update. Most tests start from App.Start and end by
 * asserting that no errors were logged.
 */
using System.IO;
using System.Linq;
using GarlaLia;
using Stubs;
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    static void Click(TTUIPage page, string path) { page.transform.Find(path).GetComponent<Button>().onClick.Invoke(); }
    /// <summary>
    /// Tests compare this count before and after an action, never against a fixed number.
    /// </summary>
    static int Toasts { get { return Engine.Logs.Count(l => l.message == "记得注释我"); } }
    static string NewVersion { get { return "<version><versionNumber>1.2</versionNumber><androidUrl>http://updates.example/app.apk</androidUrl></version>"; } }

    [Fact]
    public void SettingsShowTheCacheClearItCheckTheVersionAndOpenAbout()
    {
        App.Start();
        // The cache size is read from CacheData in bytes, and 3 × 1024 × 1024 is shown as "3 M".
        PlayerPrefs.SetInt("CacheData", 3 * 1024 * 1024);
        File.WriteAllText(Path.Combine(App.Persistent, "a.txt"), "a");
        SaveDataSetting.ReadXmlDataSet();
        Directory.CreateDirectory(App.CacheFolder);
        File.WriteAllText(Path.Combine(App.CacheFolder, "bundle"), "b");
        Click(App.Page<NavigationView>(), "NavigationBar/Set_BTN");
        var settings = App.Page<SettingPageView>();
        Assert.Equal("3 M", settings.transform.Find("CacheSize").GetComponent<Text>().text);
        Assert.False(settings.transform.Find("updateTip").gameObject.activeSelf);

        Click(settings, "Buttons/Clear");
        Assert.True(App.IsOpen<DeleteFileTipPage>());
        // The files are gone as soon as the tip opens. The percentage that follows only animates
        // progress.
        Assert.Empty(Directory.GetFileSystemEntries(App.Persistent));
        Assert.Empty(Directory.GetFiles(App.CacheFolder));
        Assert.False(PlayerPrefs.HasKey("CacheData"));
        var shown = Enumerable.Range(0, 8).Select(i => { Engine.Frame(); return App.Page<DeleteFileTipPage>().transform.Find("percent").GetComponent<Text>().text; }).ToList();
        var fill = App.Page<DeleteFileTipPage>().transform.Find("CC/fill").GetComponent<Image>().fillAmount;
        // After eight frames the animation must be part way through. Every label on the way has to
        // read as a whole-number percentage.
        Assert.InRange(fill, 0.3f, 0.8f);
        Assert.All(shown, t => Assert.Matches(@"^\d+%$", t));
        Engine.RunSeconds(0.3f);
        Assert.False(App.IsOpen<DeleteFileTipPage>());
        Assert.True(App.IsOpen<SettingPageView>());
        Assert.Equal("0 M", settings.transform.Find("CacheSize").GetComponent<Text>().text);

        int toasts = Toasts;
        Click(settings, "Buttons/Version");
        // With no version file served, the check only toasts and does not open the update tip.
        Assert.Equal(toasts + 1, Toasts);
        Assert.False(App.IsOpen<UpVersionTipPage>());
        App.Serve("updates.example/AppVersion.xml", NewVersion);
        Click(settings, "Buttons/Version");
        Assert.True(App.IsOpen<UpVersionTipPage>());

        Click(settings, "Buttons/AboutUS");
        Assert.True(App.IsOpen<AboutUsView>());
        // About replaces both settings and navigation, and its back button restores the two.
        Assert.False(App.IsOpen<SettingPageView>());
        Assert.False(App.IsOpen<NavigationView>());
        Click(App.Page<AboutUsView>(), "Back_btn");
        Assert.True(App.IsOpen<SettingPageView>());
        Assert.True(App.IsOpen<NavigationView>());
        Assert.False(App.IsOpen<AboutUsView>());
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void TipPagesScaleInAndTheirButtonsCloseThemOrCallTheJavaBridge()
    {
        App.Fresh();
        Settings.Set("network", "NotReachable");
        Engine.LoadScene("MainApp");
        // After 0.2 s the tip is part way through its scale-in. After another 0.5 s it must be
        // exactly at full size.
        Engine.RunSeconds(0.2f);
        var net = App.Page<NetErrorTipPage>();
        Assert.True(net.isActive());
        var tip = net.transform.Find("tip");
        Assert.InRange(tip.localScale.x, 0.05f, 0.99f);
        Engine.RunSeconds(0.5f);
        Assert.Equal(Vector3.one, tip.localScale);
        Click(net, "tip/Gon");
        Assert.False(net.isActive());
        // The confirm button opens the network settings through the Android Java bridge, which
        // shows up as this log line.
        Assert.True(Engine.Logged("[AndroidJava] com.unity3d.player.UnityPlayer.currentActivity.PopNetSetView()"));
        Settings.Set("network", "ReachableViaLocalAreaNetwork");

        // Both buttons must close the resource error tip, so the tip is reopened for each of them.
        foreach (var button in new[] { "tip/Gon", "tip/Cancel" })
        {
            ToolSingleManager.ServerResourceError();
            Assert.True(App.IsOpen<ResErrorTipPage>());
            Engine.RunSeconds(0.5f);
            Assert.Equal(Vector3.one, App.Page<ResErrorTipPage>().transform.Find("tip").localScale);
            Click(App.Page<ResErrorTipPage>(), button);
            Assert.False(App.IsOpen<ResErrorTipPage>());
        }

        App.Serve("www.models.example/Model/classifyForAr?content=2&num=0", App.Catalog(24, 0, 12));
        App.Page<HomeView>().transform.Find("ListView/Buttones/Game").GetComponent<Button>().onClick.Invoke();
        Assert.True(App.IsOpen<SerErrorTipPage>());
        Click(App.Page<SerErrorTipPage>(), "tip/Cancel");
        Assert.False(App.IsOpen<SerErrorTipPage>());

        App.Serve("updates.example/AppVersion.xml", NewVersion);
        TTUIPage.ShowPage<SettingPageView>();
        Click(App.Page<SettingPageView>(), "Buttons/Version");
        Click(App.Page<UpVersionTipPage>(), "tip/Gon");
        Assert.False(App.IsOpen<UpVersionTipPage>());
        // The APK URL is passed with a query string appended, so only the prefix up to "?" is
        // matched.
        Assert.True(Engine.Logged(".currentActivity.DownLoadAPK(http://updates.example/app.apk?"));

        TTUIPage.ShowPage<DownLoadingBarPage>();
        var percent = App.Page<DownLoadingBarPage>().transform.Find("percent").GetComponent<Text>();
        // Below 1 the label shows the percentage, 0.29 as 29, with the file kind in the middle. At
        // 1 it switches to the unpacking text, and closing the page resets it.
        DownLoadingBarPage.Instance.SetProgressBarValue(0.29f, "u3d文件");
        Assert.Equal("正在下载u3d文件...29%", percent.text);
        DownLoadingBarPage.Instance.SetProgressBarValue(1f, "u3d文件");
        Assert.Equal("正在解压...", percent.text);
        TTUIPage.ClosePage<DownLoadingBarPage>();
        Assert.Equal("正在获取资源", percent.text);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void EscapeOnAndroidToastsThenQuitsOnASecondPressWithinOneAndAHalfSeconds()
    {
        App.Start();
        int toasts = Toasts;
        // A press 1.6 s after the first is outside the 1.5 s window and only toasts again. The
        // third press comes 1 s later, inside the window, so it quits without a further toast.
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(toasts + 1, Toasts);
        Engine.RunSeconds(1.6f);
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Equal(toasts + 2, Toasts);
        Assert.False(Engine.QuitRequested);
        Engine.RunSeconds(1f);
        Engine.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.True(Engine.QuitRequested);
        Assert.Equal(toasts + 2, Toasts);
    }

    [Theory]
    [InlineData(0, -1)]
    [InlineData(3, 0)]
    [InlineData(10, 1)]
    [InlineData(30, 2)]
    [InlineData(50, 3)]
    [InlineData(100, 4)]
    [InlineData(150, 5)]
    public void DeleteAnimationTimeFollowsTheCacheSize(int megabytes, int branch)
    {
        App.Start();
        PlayerPrefs.SetInt("CacheData", megabytes * 1024 * 1024);
        Assert.Equal(branch, AppUIManager.Instance.DeleteFileAction());
        Assert.Equal(branch >= 0, App.IsOpen<DeleteFileTipPage>());
    }

    [Fact]
    public void ProgressDropsAJumpBetweenHalfAndSixTenthsAsNoise()
    {
        App.Start();
        TTUIPage.ShowPage<DownLoadingBarPage>();
        var bar = DownLoadingBarPage.Instance;
        // The return is 1 when a value is taken and 0 when it is dropped. From 0.2, a rise to 0.75
        // is a jump of 0.55, inside the noise band, so it is dropped. 0.5 rises 0.3 from 0.2 and
        // 0.95 rises 0.45 from 0.5, so both are taken.
        Assert.Equal(1, bar.SetProgressBarValue(0.2f, "x"));
        Assert.Equal(0, bar.SetProgressBarValue(0.75f, "x"));
        Assert.Equal(1, bar.SetProgressBarValue(0.5f, "x"));
        Assert.Equal(1, bar.SetProgressBarValue(0.95f, "x"));
    }

    [Fact]
    public void UpdateMarkShowsOnlyForANewerServerVersion()
    {
        App.Start();
        TTUIPage.ShowPage<SettingPageView>();
        var mark = App.Page<SettingPageView>().transform.Find("updateTip").gameObject;
        Assert.False(mark.activeSelf);
        App.Serve("updates.example/AppVersion.xml", NewVersion);
        TTUIPage.ShowPage<SettingPageView>();
        // The page compares versions again each time it is shown, so the mark appears only on the
        // second ShowPage.
        Assert.True(mark.activeSelf);
    }
}
