/*
 * Tests the home list's paging arithmetic, catalog parsing and thumbnail caching, using stubbed
 * app, engine and server helpers. First, ToolSingleManager's page helpers are checked directly.
 * Then the MainApp scene is loaded with one served catalog page, to see how many rows the scroll
 * view gets and which further pages it requests. FourDwebItem and DwebDataContain are then fed
 * JSON directly. Last, ItemLoader's DownLoadingInfo coroutine is run against a PNG response, a
 * non-PNG response and a missing response, checking the saved file, the CacheData preference and
 * the shown sprite.
 */
using System;
using System.IO;
using System.Linq;
using GarlaLia;
using OneP.InfinityScrollView;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeRuleTests
{
    [Fact]
    public void TwelveItemsMakeAPageAndTheListShowsSixRowsAPage()
    {
        // The expected values fit 12 items a page: 11 gives page 0, 12 gives page 1 and 25 gives
        // page 2. The remainder for 25 is 25 - 24 = 1.
        Assert.Equal(0, ToolSingleManager.CalculateCurWebIndex(11));
        Assert.Equal(1, ToolSingleManager.CalculateCurWebIndex(12));
        Assert.Equal(2, ToolSingleManager.CalculateCurWebIndex(25));
        Assert.Equal(11, ToolSingleManager.CalculateCurWebRemaiNum(11));
        Assert.Equal(1, ToolSingleManager.CalculateCurWebRemaiNum(25));

        App.Fresh();
        // An empty file already sitting at the target path makes WriteFileToLocalPath return
        // false.
        File.WriteAllText(Path.Combine(App.Dir, "file"), "");
        Assert.False(ToolSingleManager.WriteFileToLocalPath(Path.Combine(App.Dir, "file"), "file", "x", new WWW("http://res.example/x")));
        App.Serve("www.models.example/Model/classifyForAr?content=1&num=0", App.Catalog(12, 0, 12));
        Engine.LoadScene("MainApp");
        Engine.Frames(5);
        // Twelve items fill 6 rows, matching the two-item DoubleItem rows.
        Assert.Equal(6, App.Page<HomeView>().transform.GetComponentInChildren<InfinityScrollView>().totalNumberItem);
        // A full first page at startup must not trigger a request for page num=1.
        Assert.DoesNotContain(App.Server.Requests, r => r.Contains("num=1"));
        Assert.Equal(12, GloabalDataManager.WebDataMarkerDic[ValroviaModelType.Cultural_Relic].totalItemList.Count);
    }

    [Fact]
    public void CatalogDropsEntriesWithoutQrUrlOrUuidAndNumbersItemsAcrossPagesOnce()
    {
        // Only the third entry has both a QR code URL and a uuid. The first lacks the URL and the
        // second lacks the uuid.
        var page = "{\"count\":3,\"model\":[" +
            "{\"modelLikeCount\":\"1\",\"modelviewCount\":\"2\",\"modelArQrCodeUrl\":\"\",\"author\":\"a\",\"modelTitle\":\"t\",\"authorHeadUrl\":\"\",\"modeluuid\":\"u1\"}," +
            "{\"modelLikeCount\":\"1\",\"modelviewCount\":\"2\",\"modelArQrCodeUrl\":\"http://models.example/AR/m2/qr.html\",\"author\":\"a\",\"modelTitle\":\"t\",\"authorHeadUrl\":\"\",\"modeluuid\":\"\"}," +
            "{\"modelLikeCount\":\"1\",\"modelviewCount\":\"2\",\"modelArQrCodeUrl\":\"http://models.example/AR/m3/qr.html\",\"author\":\"a\",\"modelTitle\":\"t\",\"authorHeadUrl\":\"\",\"modeluuid\":\"u3\"}]}";
        var item = new FourDwebItem(page, null, true);
        Assert.Equal("u3", Assert.Single(item.item_list).uIdHash);
        // The thumbnail URL is built from the QR code URL's path segment: m3 gives
        // .../m3/QRCode/m3_small.png followed by a query string.
        Assert.StartsWith("http://models.example/AR/m3/QRCode/m3_small.png?", item.item_list[0].thumbnail_url);

        var contain = new DwebDataContain();
        // Together, the two reads fill item keys 0 to 2 with no gaps. The second read's item lands
        // at key 2.
        contain.ReadNetData(new FourDwebItem(App.Catalog(3, 0, 2), null, true), null, 1);
        contain.ReadNetData(new FourDwebItem(App.Catalog(3, 2, 1), null, true), null, 0);
        Assert.Equal(new[] { 0, 1, 2 }, contain.totalItemList.Keys.OrderBy(k => k));
        Assert.Equal("uuid-0003", contain.totalItemList[2].uIdHash);
        // Reading the same chunk a second time hits keys that already exist and throws instead of
        // overwriting them.
        Assert.Throws<ArgumentException>(() => contain.ReadNetData(new FourDwebItem(App.Catalog(3, 2, 1), null, true), null, 0));
    }

    /// <summary>
    /// Builds a DoubleItem row and returns its item01 loader, with SavePath set to Thumbnails/Game.
    /// The trailing slash matters because the tests build file paths as dir + name.
    /// </summary>
    static ItemLoader Loader(out string dir)
    {
        var row = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UIPrefab/DoubleItem"));
        dir = Path.Combine(App.Persistent, "Thumbnails", "Game") + "/";
        var loader = row.transform.Find("item01").GetComponent<ItemLoader>();
        loader.SavePath = dir;
        return loader;
    }

    [Fact]
    public void ThumbnailIsDownloadedOnceThenReadFromItsFile()
    {
        App.Start();
        var loader = Loader(out var dir);
        var image = loader.transform.Find("Image").GetComponent<Image>();
        App.Serve("models.example/AR/m9/QRCode/m9_small.png", new Texture2D(320, 240).EncodeToPNG());
        var item = new Item { thumbnail_url = "http://models.example/AR/m9/QRCode/m9_small.png?1", uIdHash = "uuid-9", modelName = "M", userName = "u" };

        // The first load downloads the image, saves it as the uIdHash plus .png, and raises the
        // CacheData count.
        loader.StartCoroutine(loader.DownLoadingInfo(item));
        Assert.True(App.Run(() => image.sprite != null));
        Assert.True(File.Exists(dir + "uuid-9.png"));
        Assert.True(PlayerPrefs.GetInt("CacheData") > 0);

        // With the sprite and request log cleared, the second load must come from the saved file:
        // the width of 320 matches the served texture, and no m9 request is made.
        image.sprite = null;
        App.Server.ClearRequests();
        loader.StartCoroutine(loader.DownLoadingInfo(item));
        Engine.Frames(3);
        Assert.Equal(320, image.sprite.texture.width);
        Assert.DoesNotContain(App.Server.Requests, r => r.Contains("m9_small"));
    }

    [Fact]
    public void AResponseThatIsNotAPngShowsThePlaceholder()
    {
        App.Start();
        // Waits until startup has written its 4 thumbnails, so the CacheData value read next is
        // stable.
        Assert.True(App.Run(() => Directory.GetFiles(Path.Combine(App.Persistent, "Thumbnails"), "*.png", SearchOption.AllDirectories).Length == 4));
        int cache = PlayerPrefs.GetInt("CacheData");
        var loader = Loader(out var dir);
        var image = loader.transform.Find("Image").GetComponent<Image>();
        // A non-PNG body gives the placeholder texture. No file is written and the counter stays
        // the same.
        App.Serve("models.example/AR/m8/QRCode/m8_small.png", "server error");
        var item = new Item { thumbnail_url = "http://models.example/AR/m8/QRCode/m8_small.png", uIdHash = "uuid-8", modelName = "M", userName = "u" };

        loader.StartCoroutine(loader.DownLoadingInfo(item));
        Assert.True(App.Run(() => image.sprite != null));
        Assert.Equal("errorThum", image.sprite.texture.name);
        Assert.False(File.Exists(dir + "uuid-8.png"));
        Assert.Equal(cache, PlayerPrefs.GetInt("CacheData"));

        // Nothing is served for m7, so an error is logged and the model name stays empty. Clicking
        // that item opens ResErrorTipPage.
        var failed = Loader(out dir);
        failed.StartCoroutine(failed.DownLoadingInfo(new Item { thumbnail_url = "http://models.example/AR/m7/QRCode/m7_small.png", uIdHash = "uuid-7", modelName = "M", userName = "u" }));
        Assert.True(App.Run(() => App.Errors.Count > 0));
        Assert.Equal("", failed.transform.Find("ModelName").GetComponent<Text>().text);
        failed.GetComponent<Button>().onClick.Invoke();
        Assert.True(App.IsOpen<ResErrorTipPage>());
    }
}
