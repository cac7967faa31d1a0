/*
 * Scene-level tests for the home page: list filling and paging, category switching with a
 * remembered scroll position, empty categories, pull-to-refresh and the pull-up hint, the
 * once-a-second status bar, and the bottom navigation bar. Each test loads MainApp after
 * registering per-URL responses with App.Serve, then inspects the live UI hierarchy by path.
 * App.Run waits for a condition and reports whether it held. Engine.Frames and Engine.SetTouches
 * step frames and feed touch input. The static helpers find the home view, read child texts,
 * locate a loaded item, count server requests by substring and click buttons by path.
 */
using System.IO;
using System.Linq;
using GarlaLia;
using OneP.InfinityScrollView;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{
    static Transform Home { get { return App.Page<HomeView>().transform; } }
    static Text Field(ItemLoader l, string child) { return l.transform.Find(child).GetComponent<Text>(); }
    /// <summary>
    /// An ItemLoader counts as showing only once its ModelName text is non-empty, because a row can
    /// exist with that text still empty, as the failed load case shows.
    /// </summary>
    static ItemLoader Showing(int index) { return Home.GetComponentsInChildren<ItemLoader>().FirstOrDefault(l => l._index == index && Field(l, "ModelName").text != ""); }
    /// <summary>
    /// Counts every logged request containing the substring, so a result above 1 means the same URL
    /// was fetched again.
    /// </summary>
    static int Requests(string part) { return App.Server.Requests.Count(r => r.Contains(part)); }
    static void Click(string path) { Home.Find(path).GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void ListFillsRowsLoadsTheNextPageAndKeepsEachCategorysPosition()
    {
        App.Fresh();
        // Content 1 gets two pages of 12 out of 24 items, and content 2 gets 2 items. Thumbnails
        // are served for every item, so no load falls back to an error.
        App.Serve("www.models.example/Model/classifyForAr?content=1&num=0", App.Catalog(24, 12, 12));
        App.Serve("www.models.example/Model/classifyForAr?content=1&num=1", App.Catalog(24, 0, 12));
        App.Serve("www.models.example/Model/classifyForAr?content=2&num=0", App.Catalog(2, 100, 2));
        foreach (var i in Enumerable.Range(1, 24).Concat(new[] { 101, 102 })) App.Thumbnail(i);
        Engine.LoadScene("MainApp");

        Assert.True(App.Run(() => Showing(0) != null));
        var first = Showing(0);
        // The first shown item is the left slot (item01) of its DoubleItemView row.
        Assert.Same(first.GetComponentInParent<DoubleItemView>().item01, first.gameObject);
        Assert.Equal("Model 1", Field(first, "ModelName").text);
        Assert.Equal("by author1", Field(first, "UserName").text);
        Assert.Equal("10", Field(first, "LikeCount").text);
        Assert.Equal("100", Field(first, "ViewCount").text);
        // 24 items give 12 two-item rows.
        Assert.Equal(12, Home.GetComponentInChildren<InfinityScrollView>().totalNumberItem);
        Assert.Equal(1, Requests("content=1&num=0"));

        var scrollbar = Home.Find("ListView/Infinity ScrollView/Scrollbar").GetComponent<Scrollbar>();
        // Scrolling halfway brings item 12 into view, and the num=0 request count rises to 2.
        scrollbar.value = 0.5f;
        Assert.True(App.Run(() => Showing(12) != null));
        Assert.Equal(2, Requests("content=1&num=0"));

        // Switching to Game sets the global model type, moves the selected colour onto the Game
        // button, restores the normal colour on Cultural and puts the scrollbar at 1. By then
        // content=2 has been requested twice.
        Click("ListView/Buttones/Game");
        Assert.Equal(2, Requests("content=2&num=0"));
        Assert.Equal(ValroviaModelType.Game, GloabalDataManager.valroviaModelType);
        var game = Home.Find("ListView/Buttones/Game").GetComponent<BtnInfoSeter>();
        var cultural = Home.Find("ListView/Buttones/Cultural").GetComponent<BtnInfoSeter>();
        Assert.Equal(game._selectColor, game.GetComponentInChildren<Text>().color);
        Assert.Equal(cultural._normalTexColor, cultural.GetComponentInChildren<Text>().color);
        Assert.Equal(1f, scrollbar.value);

        // Returning to Cultural restores its earlier 0.5 scroll position.
        Click("ListView/Buttones/Cultural");
        Assert.Equal(0.5f, scrollbar.value);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void AnEmptyCategoryShowsNoRowsAndTheOthersStillFill()
    {
        App.Fresh();
        // Content 1 and content 3 answer with a zero-count catalog. Only Game has items.
        const string empty = "{\"count\":0,\"model\":[]}";
        App.Serve("www.models.example/Model/classifyForAr?content=1&num=0", empty);
        App.Serve("www.models.example/Model/classifyForAr?content=3&num=0", empty);
        App.Serve("www.models.example/Model/classifyForAr?content=2&num=0", App.Catalog(2, 100, 2));
        App.Thumbnail(101);
        App.Thumbnail(102);
        Engine.LoadScene("MainApp");
        Engine.Frames(10);
        Assert.Empty(App.Errors);
        // Empty categories produce no rows and no errors, yet the Thumbnails/Game folder already
        // exists after loading.
        Assert.Empty(Home.GetComponentsInChildren<DoubleItemView>());
        Assert.True(Directory.Exists(Path.Combine(App.Persistent, "Thumbnails", "Game")));

        Click("ListView/Buttones/Game");
        Assert.True(App.Run(() => Showing(0) != null && File.Exists(Path.Combine(App.Persistent, "Thumbnails", "Game", "uuid-0101.png"))));
        Click("ListView/Buttones/Build");
        Engine.Frames(10);
        Assert.Empty(Home.GetComponentsInChildren<DoubleItemView>());
        // Portait has no served response, so the server error page opens.
        Click("ListView/Buttones/Portait");
        Assert.True(App.IsOpen<SerErrorTipPage>());
        // After visiting the empty and failing categories, Game still shows its own first item.
        Click("ListView/Buttones/Game");
        Assert.True(App.Run(() => Showing(0) != null));
        Assert.Equal("Model 101", Field(Showing(0), "ModelName").text);
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void PullDownAtTheTopReloadsAndPullUpAtTheBottomShowsTheHint()
    {
        App.Fresh();
        // Only page num=1 is served.
        App.Serve("www.models.example/Model/classifyForAr?content=1&num=1", App.Catalog(4, 0, 4));
        Engine.LoadScene("MainApp");
        Engine.Frames(5);
        var refresh = Home.Find("ListView/Infinity ScrollView/BackGround/RefreshObject");
        var load = refresh.Find("LoadView");
        int before = Requests("content=1&num=0");

        // A 500-pixel drag down at the top shows LoadView fully filled with the release prompt.
        Engine.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(500, 1500) });
        Engine.Frame();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(500, 1000) });
        Engine.Frame();
        Assert.True(load.gameObject.activeSelf);
        Assert.Equal(1f, load.Find("Fill").GetComponent<Image>().fillAmount);
        Assert.Equal("松开加载", load.Find("Text").GetComponent<Text>().text);
        // Releasing hides LoadView, requests page num=1 once, requests num=0 again and logs the
        // expected message.
        Engine.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(500, 1000) });
        Engine.Frame();
        Engine.SetTouches();
        Assert.False(load.gameObject.activeSelf);
        Assert.Equal(1, Requests("content=1&num=1"));
        Assert.True(Requests("content=1&num=0") > before);
        Assert.True(Engine.Logged("记得注释我"));

        // With the list scrolled to the bottom (value 0), an upward drag shows the Hint while
        // dragging and hides it on release.
        Home.Find("ListView/Infinity ScrollView/Scrollbar").GetComponent<Scrollbar>().value = 0f;
        Engine.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(500, 500) });
        Engine.Frame();
        Engine.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(500, 700) });
        Engine.Frame();
        Assert.True(refresh.Find("Hint").gameObject.activeSelf);
        Engine.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(500, 700) });
        Engine.Frame();
        Assert.False(refresh.Find("Hint").gameObject.activeSelf);
        // An empty response makes UpdataDateSuccess return false.
        App.Serve("www.models.example/Model/classifyForAr?content=1&num=1", "");
        Assert.False(App.Page<HomeView>().UpdataDateSuccess());
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void StatusBarFollowsTheDeviceEachSecondUntilHidden()
    {
        App.Fresh();
        // The network setting picks which signal icon the status bar shows.
        Settings.Set("network", "ReachableViaLocalAreaNetwork");
        Engine.LoadScene("MainApp");
        // Just over one second is enough for the first refresh: battery text 50% with fill 0.5,
        // time as H:MM or HH:MM, and the wifi icon.
        Engine.RunSeconds(1.1f);
        var top = App.Page<NavigationTopView>().transform;
        Assert.Equal("50%", top.Find("Electric_Img/ElectricText").GetComponent<Text>().text);
        Assert.Equal(0.5f, top.Find("Electric_Img/ElectricBar").GetComponent<Image>().fillAmount);
        Assert.Matches(@"^\d{1,2}:\d\d$", top.Find("TimeText").GetComponent<Text>().text);
        Assert.True(top.Find("SigWifi_Img").gameObject.activeSelf);

        // Carrier data shows only SigNet, and a battery of 0.6 reads 60% after the next tick.
        Settings.Set("network", "ReachableViaCarrierDataNetwork");
        Settings.Set("battery", "0.6");
        Engine.RunSeconds(1.1f);
        Assert.Equal(new[] { true, false, false }, new[] { "SigNet_Img", "SigWifi_Img", "SigErr_Img" }.Select(n => top.Find(n).gameObject.activeSelf));
        Assert.Equal("60%", top.Find("Electric_Img/ElectricText").GetComponent<Text>().text);

        // Once NavigationTopView is closed, two more seconds pass without an update: the text
        // stays 60% although the battery is now 0.75.
        TinyTeam.UI.TTUIPage.ClosePage<NavigationTopView>();
        Settings.Set("battery", "0.75");
        Engine.RunSeconds(2.1f);
        Assert.Equal("60%", top.Find("Electric_Img/ElectricText").GetComponent<Text>().text);
    }

    [Fact]
    public void NavigationOpensEachPageHighlightsItsButtonAndHomeAfterAR()
    {
        App.Start();
        var bar = App.Page<NavigationView>().transform.Find("NavigationBar");
        System.Func<string, Color> colour = b => bar.Find(b + "/Text").GetComponent<Text>().color;
        var select = bar.Find("Set_BTN").GetComponent<BtnInfoSeter>()._selectColor;
        System.Action<string> click = b => bar.Find(b).GetComponent<Button>().onClick.Invoke();

        // Settings replaces Home, and only Set_BTN carries the selected colour.
        click("Set_BTN");
        Assert.True(App.IsOpen<SettingPageView>());
        Assert.False(App.IsOpen<HomeView>());
        Assert.Equal(new[] { false, false, true }, new[] { "AR_BTN", "Nav_BTN", "Set_BTN" }.Select(b => colour(b) == select));

        click("Nav_BTN");
        Assert.True(App.IsOpen<HomeView>());
        Assert.False(App.IsOpen<SettingPageView>());

        // AR opens ARUIPageView and closes the navigation bar page, with AR_BTN highlighted.
        click("AR_BTN");
        Engine.Frames(2);
        Assert.True(App.IsOpen<ARUIPageView>());
        Assert.False(App.IsOpen<NavigationView>());
        Assert.Equal(select, colour("AR_BTN"));

        // AR's back button reopens navigation and Home, with Nav_BTN highlighted again.
        App.Page<ARUIPageView>().transform.Find("Back_BTN").GetComponent<Button>().onClick.Invoke();
        Assert.True(App.IsOpen<NavigationView>());
        Assert.True(App.IsOpen<HomeView>());
        Assert.Equal(new[] { false, true, false }, new[] { "AR_BTN", "Nav_BTN", "Set_BTN" }.Select(b => colour(b) == select));
        Assert.Empty(App.Errors);
    }
}
