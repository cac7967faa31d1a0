/*
 * Tests for loading a 4Dweb model from the home list and from a scanned QR code. ServeModel
 * publishes one meta file, one texture and one bundle for an id, which the other tests here and in
 * ShareTests reuse. Model finds the loaded static item under the model root. Both tests go through
 * the same loader and check what it saves, requests and builds.
 */
using System.IO;
using System.Linq;
using GarlaLia;
using LitJson;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ModelTests
{
    /// <summary>
    /// The metadata uuid feeds the view-count request and the share URLs, and the Wood entry in
    /// ARMats is the material the bundle part refers to.
    /// </summary>
    public const string Meta = "{\"centerX\":0,\"centerY\":0,\"centerZ\":0,\"zoomX\":1,\"zoomY\":1,\"zoomZ\":1,\"ground\":0,\"rotation\":[0,0,0],\"cameraRotation\":0," +
        "\"metadata\":{\"modelName\":\"Vase\",\"modelType\":\"obj\",\"author\":\"a\",\"modeluuid\":\"uuid-0001\",\"thumbnail\":\"http://models.example/t.png\"}," +
        "\"ARMats\":{\"Wood\":{\"alpha\":{},\"albedo\":{\"strength\":80,\"color\":[255,128,0],\"map\":\"wood.png\"},\"reflectivity\":{\"strength\":50},\"gloss\":{},\"normal\":{}}}}";
    /// <summary>
    /// The bundle's root is named static and holds one part, part1, that uses the Wood material.
    /// After loading it is found as static_4Dweb_item.
    /// </summary>
    public const string Bundle = "bundle model\n== static\n.\npart1 | MeshRenderer size=(2,4,1) sharedMaterials=[Wood]\n";

    /// <summary>Serves model id's meta.txt, its texture and its bundle from the model server.</summary>
    internal static void ServeModel(string id, string meta = Meta)
    {
        App.Serve("models.example/AR/" + id + "/meta.txt", meta);
        // The texture is 64 wide, so a width of 64 on the material proves the served map was
        // applied.
        App.Serve("models.example/AR/" + id + "/wood.png", new Texture2D(64, 32).EncodeToPNG());
        App.Serve("models.example/AR/" + id + "/" + id + "_android_v2.unity3d", Bundle);
    }

    /// <summary>
    /// Returns null until the model root exists and holds the loaded item, which lets the waits
    /// below poll on it safely.
    /// </summary>
    static Transform Model { get { var go = GloabalDataManager.instance_Qr_code_GO; return go == null ? null : go.transform.Find("static_4Dweb_item"); } }

    [Fact]
    public void ClickingARowLoadsItsModelWithItsMaterialsAndScale()
    {
        App.Start();
        ServeModel("m0001");
        var home = App.Page<HomeView>().transform;
        // The row must first be filled from the catalog, shown by a non-empty model name, before
        // its click carries an id.
        Assert.True(App.Run(() => home.GetComponentsInChildren<ItemLoader>().Any(l => l._index == 0 && l.transform.Find("ModelName").GetComponent<Text>().text != "")));
        home.GetComponentsInChildren<ItemLoader>().First(l => l._index == 0).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("m0001", GloabalDataManager.dealOrginalUrl);
        Engine.Frame();
        Assert.True(App.IsOpen<DownLoadingBarPage>());

        // The download bar has to close as well, so the wait covers the whole load and not just
        // the model appearing.
        Assert.True(App.Run(() => Model != null && Model.gameObject.activeSelf && !App.IsOpen<DownLoadingBarPage>()));
        Assert.Equal("4DwebObject", Model.parent.name);
        Assert.NotNull(Model.parent.GetComponent<ShowModleController>());
        // meta.txt is saved byte for byte as meta.json under the id's folder.
        Assert.Equal(Meta, File.ReadAllText(Path.Combine(App.Persistent, "m0001", "meta.json")));
        Assert.Equal("uuid-0001", GloabalDataManager._FourDwebData.modeluuId);
        Assert.Contains(App.Server.Requests, r => r == "http://viewer.example/model/viewModel?modelUUId=uuid-0001&type=4");
        Assert.Equal(20f, Model.localScale.x, 3);
        var mat = Model.Find("part1").GetComponent<MeshRenderer>().sharedMaterials[0];
        Assert.Equal("Wood", mat.name);
        Assert.Equal("Marmoset/Mobile/Bumped Specular IBL", mat.shader.name);
        Assert.Equal(64, mat.GetTexture("_MainTex").width);
        // The WCache flag and a single cache file show the bundle went through the cache folder.
        Assert.Equal(1, PlayerPrefs.GetInt("WCache"));
        Assert.Single(Directory.GetFiles(App.CacheFolder));
        Assert.Empty(App.Errors);
    }

    [Fact]
    public void AQrCodeWithAWebIdLoadsTheModelThroughTheSameLoader()
    {
        App.Start();
        ServeModel("w123");
        App.OpenAR();
        // The QR URL's file name without .html becomes the id. The setting below makes the QR
        // target count as in view so the scan fires.
        App.CameraSeesQr("http://qr.example/w123.html");
        Settings.Set("targets_in_view", "QRCodeImageTarget");

        Assert.True(App.Run(() => Model != null && Model.gameObject.activeSelf, 30000));
        Assert.Equal("w123", GloabalDataManager.dealOrginalUrl);
        Assert.True(File.Exists(Path.Combine(App.Persistent, "w123", "meta.json")));
        Assert.Empty(App.Errors);
    }
}
