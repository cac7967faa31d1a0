/*
 * Tests for model materials and for loading model and person ids. Materials prepares an ARMatInfor
 * whose texture maps resolve under the current id on the model host. The tests feed it both
 * material formats and check the shader, colours, floats and textures of the results. The last two
 * tests drive DownLoad4Dweb and check what a person id requests and shows, and that a missing meta
 * file opens the resource error.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarlaLia;
using LitJson;
using Stubs;
using UnityEngine;
using Xunit;

public class ModelRuleTests
{
    /// <summary>
    /// Colours are compared channel by channel after rounding to three decimals, so float error
    /// from percentage scaling does not fail the test.
    /// </summary>
    static void Near(Color expected, Color actual)
    {
        Assert.Equal(new[] { expected.r, expected.g, expected.b, expected.a }.Select(v => System.Math.Round(v, 3)), new[] { actual.r, actual.g, actual.b, actual.a }.Select(v => System.Math.Round(v, 3)));
    }

    static ARMatInfor Materials(string id)
    {
        // Sets dealOrginalUrl before creating the component, because map names like a.png are
        // looked up under models.example/AR/id.
        App.Start();
        GloabalDataManager.dealOrginalUrl = id;
        foreach (var png in new[] { "a.png", "s.png", "t.png", "u.png" })
            App.Serve("models.example/AR/" + id + "/" + png, new Texture2D(8, 8).EncodeToPNG());
        return new GameObject("mats").AddComponent<ARMatInfor>();
    }

    [Fact]
    public void ArMatsTakeStrengthsAsPercentagesWithTheirDefaultsAndPickTheShaderByAlpha()
    {
        var infor = Materials("m5");
        // Glass has a strength and a map on alpha, Plain leaves every channel empty, and Tint sets
        // alpha and albedo without maps. Together they cover transparent, default and tinted
        // output.
        var json = JsonMapper.ToObject("{" +
            "\"Glass\":{\"alpha\":{\"strength\":40,\"color\":[10,20,30],\"map\":\"a.png\"},\"albedo\":{\"strength\":80,\"color\":[255,0,0]},\"reflectivity\":{\"strength\":50,\"color\":[0,255,0],\"map\":\"s.png\"},\"gloss\":{},\"normal\":{}}," +
            "\"Plain\":{\"alpha\":{},\"albedo\":{},\"reflectivity\":{},\"gloss\":{},\"normal\":{}}," +
            "\"Tint\":{\"alpha\":{\"strength\":50,\"color\":[0,0,0]},\"albedo\":{\"strength\":100,\"color\":[0,0,255]},\"reflectivity\":{},\"gloss\":{},\"normal\":{}}}");
        infor.StartCoroutine(infor.LoadingMat(new List<string> { "Glass", "Plain", "Tint" }, json));
        // Materials appear only as the coroutine runs, so the test polls for two of them before
        // checking any values.
        Assert.True(App.Run(() => infor.ReturnMaterial("Glass") != null && infor.ReturnMaterial("Tint") != null));
        Near(new Color(0f, 0f, 0.5f, 0.5f), infor.ReturnMaterial("Tint").GetColor("_Color"));

        var glass = infor.ReturnMaterial("Glass");
        Assert.Equal("Marmoset/Mobile/Transparent/Simple Glass/Bumped Specular IBL", glass.shader.name);
        // Strengths are percentages of the 0–255 colour: albedo 80 on red 255 gives r 0.8, and
        // alpha 40 gives a 0.4. Reflectivity 50 on green gives the spec colour g 0.5 below.
        Near(new Color(0.8f, 0f, 0f, 0.4f), glass.GetColor("_Color"));
        Near(new Color(0f, 0.5f, 0f, 1f), glass.GetColor("_SpecColor"));
        Assert.Equal(0.2f, glass.GetFloat("_SpecInt"));
        Assert.NotNull(glass.GetTexture("_MainTex"));
        Assert.NotNull(glass.GetTexture("_SpecTex"));

        var plain = infor.ReturnMaterial("Plain");
        // Without an alpha strength the opaque shader is chosen, and the defaults are white
        // colour, black spec colour, zero spec intensity and no main texture.
        Assert.Equal("Marmoset/Mobile/Bumped Specular IBL", plain.shader.name);
        Assert.Equal(0f, plain.GetFloat("_SpecInt"));
        Near(new Color(0f, 0f, 0f, 1f), plain.GetColor("_SpecColor"));
        Near(Color.white, plain.GetColor("_Color"));
        Assert.Null(plain.GetTexture("_MainTex"));
    }

    [Fact]
    public void MaterialsFormatMakesUnlitTexturedMaterialsUnderCleanedNames()
    {
        var infor = Materials("m6");
        var json = JsonMapper.ToObject("[{\"name\":\"wood:1\",\"albedoTex\":\"t.png\"},{\"name\":\"defaultMaterialName7\",\"albedoTex\":\"u.png\"}]");
        // In the array format, "wood:1" is stored as wood_1 and defaultMaterialName7 as
        // defaultMat. The wait keys on defaultMat, the last name in the list.
        infor.StartCoroutine(infor.LoadingMatVersionOne(new ArrayList { "wood:1", "defaultMaterialName7" }, json));
        Assert.True(App.Run(() => infor.ReturnMaterial("defaultMat") != null));
        Assert.Equal("Unlit/Texture", infor.ReturnMaterial("wood_1").shader.name);
        Assert.NotNull(infor.ReturnMaterial("wood_1").GetTexture("_MainTex"));
    }

    [Fact]
    public void PersonIdsUseTheHeadPathAndShowLoadingPersonWhenDataIsMissing()
    {
        // With an owner prefix, head is placed between the owner and the id. A bare id goes
        // straight under head.
        Assert.Equal("http://models.example/o1/head/p2", PathHelper.AppHttpPersonUrlPath("o1/p2"));
        Assert.Equal("http://models.example/head/p3", PathHelper.AppHttpPersonUrlPath("p3"));

        App.Start();
        GloabalDataManager.dealOrginalUrl = "p3";
        DownLoadManager.Instance.DownLoad4Dweb();
        // Even with no meta served, a person id shows the loading figure and asks for meta.txt
        // under the head path.
        Assert.True(App.Run(() => GameObject.Find("LoadingPerson(Clone)") != null));
        Assert.Contains(App.Server.Requests, r => r.StartsWith("http://models.example/head/p3/meta.txt?"));

        DownLoadManager.Instance.DestoryInstanceGameObject();
        // The first loading figure is destroyed so the next Find can only match the one created by
        // the second download.
        Object.DestroyImmediate(GameObject.Find("LoadingPerson(Clone)"));
        App.Serve("models.example/head/p3/meta.txt", ModelTests.Meta);
        DownLoadManager.Instance.DownLoad4Dweb();
        Assert.True(App.Run(() => GameObject.Find("LoadingPerson(Clone)") != null));
        // With meta present, the bundle is requested under the head path as id_android_v2.unity3d,
        // and no resource error opens.
        Assert.Contains(App.Server.Requests, r => r.StartsWith("http://models.example/head/p3/p3_android_v2.unity3d?"));
        Assert.False(App.IsOpen<ResErrorTipPage>());
    }

    [Fact]
    public void AMissingMetaFileOpensTheResourceError()
    {
        App.Start();
        GloabalDataManager.dealOrginalUrl = "m7";
        DownLoadManager.Instance.DownLoad4Dweb();
        Assert.True(App.Run(() => App.IsOpen<ResErrorTipPage>()));
        // A normal id with no meta must not leave a model root behind.
        Assert.Null(GloabalDataManager.instance_Qr_code_GO);
    }
}
