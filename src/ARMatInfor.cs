/*
 * Turns per-material JSON parameters into Unity materials and keeps them in a name-keyed cache
 * that ReturnMaterial reads. For each material, DealMatData parses the JSON into a
 * ShaderDetailInfo holding a strength, color and map name for each channel. It wraps that in
 * MatDataInfo to get intensity-scaled colors, then picks a transparent or opaque Marmoset specular
 * shader by alpha strength. Texture maps are downloaded with WWW from a URL built from the global
 * original URL and written into shader slots. A material is cached after the first successful
 * texture download or color-only step for its name. LoadingMat processes a list one coroutine at a
 * time, and LoadingMatVersionOne only applies an albedo texture to an Unlit/Texture material.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System;
using TinyTeam.UI;
using GarlaLia;

public class ARMatInfor : MonoBehaviour
{

    /// <summary>
    /// Intensities come in as 0–1 fractions and scale each channel's base color.
    /// </summary>
    public class MatDataInfo
    {
        /// <summary>
        /// Fractions produced by ReadJsonMatData; the alpha one decides in DealMatData whether the
        /// transparent shader is used.
        /// </summary>
        public float alpha_intensity;
        public float albedo_intensity;
        public float reflect_intensity;

        /// <summary>
        /// Unscaled base colors, read only through the three color properties below, which multiply
        /// them by the matching intensity.
        /// </summary>
        private Color _alphaColor;
        private Color _albedoColor;
        private Color _refColor;

        /// <summary>
        /// Null when the JSON channel has no map entry; DealMatData treats null as no texture to
        /// download.
        /// </summary>
        public string alpha_mapname;
        public string albedo_mapname;
        public string reflect_mapname;

        

        /// <summary>
        /// Reads the alpha, albedo and reflectivity entries by key, so shaderInfo must already hold
        /// all three, as ReadJsonMatData provides.
        /// </summary>
        public MatDataInfo(ShaderDetailInfo shaderInfo)
        {
            alpha_intensity = shaderInfo.shaderDic["alpha"].strength;
            albedo_intensity = shaderInfo.shaderDic["albedo"].strength;
            reflect_intensity = shaderInfo.shaderDic["reflectivity"].strength;

            _alphaColor = shaderInfo.shaderDic["alpha"].color;
            _albedoColor = shaderInfo.shaderDic["albedo"].color;
            _refColor = shaderInfo.shaderDic["reflectivity"].color;


            alpha_mapname = shaderInfo.shaderDic["alpha"].mapName;
            albedo_mapname = shaderInfo.shaderDic["albedo"].mapName;
            reflect_mapname = shaderInfo.shaderDic["reflectivity"].mapName;           
            
        }
        /// <summary>
        /// Scales RGB and also uses the intensity as alpha: base (1, 0.5, 0) with intensity 0.6
        /// gives (0.6, 0.3, 0, 0.6).
        /// </summary>
        public Color alpha_color
        {
            get
            {
                return new Color(_alphaColor.r * alpha_intensity, _alphaColor.g * alpha_intensity, _alphaColor.b * alpha_intensity, alpha_intensity);
            }
            set
            {
            }
        }

        /// <summary>
        /// Same RGB scaling as alpha_color, but alpha stays 1: base white with intensity 0.8 gives
        /// (0.8, 0.8, 0.8, 1).
        /// </summary>
        public Color albedo_color
        {
            get
            {
                return new Color(_albedoColor.r * albedo_intensity, _albedoColor.g * albedo_intensity, _albedoColor.b * albedo_intensity, 1f);
            }
            set
            {
            }
        }

        /// <summary>
        /// Specular tint sent to _SpecColor; RGB is scaled by reflect_intensity and alpha is fixed
        /// at 1.
        /// </summary>
        public Color reflect_color
        {
            get
            {
                return new Color(_refColor.r * reflect_intensity, _refColor.g * reflect_intensity, _refColor.b * reflect_intensity, 1f);
            }
            set
            {
            }
        }
    }

    /// <summary>
    /// Holds one channel's parsed strength fraction, its 0–1 color and an optional map file name;
    /// ReadJsonMatData fills one per channel.
    /// </summary>
    public class DetailInfo
    {
        //alapha,albedo,refrect
        private float _strength;
        private Color _color;
        private string _mapName;
        public float strength
        {
            get
            {
                return _strength;
            }
            set
            {
                _strength = value;
            }
        }
        public Color color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }
        public string mapName
        {
            get
            {
                return _mapName;
            }
            set
            {
                _mapName = value;
            }
        }
    }

    /// <summary>
    /// Per-material parse result: channel entries keyed by the JSON section names, plus
    /// cullBackFaces and unlitDiffuse flags that default to 1 when absent.
    /// </summary>
    public class ShaderDetailInfo
    {  
        private int _cullBackFaces;

        private int _unlitDiffuse;

        /// <summary>
        /// Keys are alpha, albedo, reflectivity, gloss and normal; Add throws on a repeated key, so
        /// each instance is filled only once.
        /// </summary>
        public Dictionary<string, DetailInfo> shaderDic;

        public ShaderDetailInfo()
        {
            shaderDic = new Dictionary<string, DetailInfo>();
        }

        public int cullBackFaces
        {
            get
            {
                return _cullBackFaces;
            }
            set
            {
                _cullBackFaces = value;
            }
        }
        public int unlitDiffuse
        {
            get
            {
                return _unlitDiffuse;
            }
            set
            {
                _unlitDiffuse = value;
            }
        }
    }


    /// <summary>
    /// Cache of finished materials keyed by material name. Every add is guarded by ContainsKey, so
    /// the first material registered under a name is the one ReturnMaterial returns.
    /// </summary>
    private Dictionary<string, Material> meshMatDic = new Dictionary<string, Material>();

    /// <summary>
    /// 回调处理同步加载问题
    /// </summary>
    [HideInInspector]
    public Action loadFinishHandel;

    private SetMaterialRenderingMode setMatRender;

    /// <summary>
    /// Stores the rendering-mode helper and the load-finished callback on this component.
    /// </summary>
    public void RegistMatData(SetMaterialRenderingMode set_materals, Action callback)
    {
        setMatRender = set_materals;
        loadFinishHandel = callback;
    }

    /// <summary>
    /// Names and JSON entries are paired by index, so matParm needs at least as many entries as
    /// matNameArr. Each DealMatData is awaited, so one material and all its downloads finish before
    /// the next starts.
    /// </summary>
    public IEnumerator LoadingMat(List<string> matNameArr, JsonData matParm)
    {
        yield return Yielders.endOfFrame;

        for (int i = 0; i < matNameArr.Count; i++)
            yield return StartCoroutine(DealMatData(matNameArr[i], matParm[i]));
    }

    /// <summary>
    /// 该版本的贴图没有标明贴图对哪个面起作用，以Albedo这张贴图为标准来设置材质  melrolia 播放器
    /// </summary> 
    /// <param name="MatNamelist"></param>
    /// <param name="matParm"></param>
    /// <returns></returns>  
    public IEnumerator LoadingMatVersionOne(System.Collections.ArrayList MatNamelist, JsonData matParm)
    {
        // Each entry gets a new Unlit/Texture material. Only entries whose JSON has albedoTex
        // reach LoadingMatWithTex, the one place they are cached; the others cannot be retrieved
        // through ReturnMaterial.
        for (int i = 0; i < MatNamelist.Count; i++)
        {
            string mat_name = MatNamelist[i].ToString();
            Material mat = new Material(Shader.Find("Unlit/Texture"));

            // Colons become underscores, e.g. "body:skin" becomes "body_skin". Any name containing
            // defaultMaterialName then collapses to defaultMat, so such entries share one cache
            // key and only the first to load its texture is kept.
            if (mat_name.Contains(":"))            
                mat_name = mat_name.Replace(":", "_");            

            if (mat_name.Contains("defaultMaterialName"))            
                mat_name = "defaultMat";

            mat.name = mat_name;

            if (((IDictionary)matParm[i]).Contains("albedoTex"))
            {
                string texName = matParm[i]["albedoTex"].ToString();
                yield return StartCoroutine(LoadingMatWithTex(texName, mat_name, mat));
            }           
        }

    }


    /// <summary>
    /// 获取材质
    /// </summary>
    /// <param name="name">名称</param>
    /// <returns></returns>
    public Material ReturnMaterial(string name)
    {
        // Returns null for an unknown name or for a material that has not finished loading yet.
        if (meshMatDic.ContainsKey(name))   
            return meshMatDic[name];                

        return null;
    }

    /// <summary>
    /// Builds one material: parse, choose a shader by alpha strength, set colors, then download
    /// each present map in the order alpha, albedo, reflectivity. One Material object is used
    /// throughout, so later textures still reach the copy cached by the first step that registers
    /// it.
    /// </summary>
    private IEnumerator DealMatData(string matname, JsonData data)
    {
        ShaderDetailInfo shaderInfo = new ShaderDetailInfo();
        ReadJsonMatData(data, ref shaderInfo);

        Shader shader_value;
        Material mat_value = null;
        MatDataInfo matDataInfo = new MatDataInfo(shaderInfo);

        //带透明度贴图，且整体透明度 < 1
        if (matDataInfo.alpha_intensity != -1 && matDataInfo.alpha_intensity < 1)
        {
            // Transparent path, e.g. JSON alpha strength 60 gives 0.6; a missing alpha strength
            // becomes 1 and falls through to the opaque shader below.
            shader_value = Shader.Find("Marmoset/Mobile/Transparent/Simple Glass/Bumped Specular IBL");
            mat_value = new Material(shader_value);

            Debug.LogFormat("mat  name {0} alpha color {1}", matname, matDataInfo.alpha_color);

            mat_value.SetColor("_Color", matDataInfo.alpha_color);
            mat_value.SetColor("_SpecColor", matDataInfo.reflect_color);
            mat_value.SetFloat("_SpecInt", matDataInfo.reflect_intensity);

            if (matDataInfo.alpha_mapname != null)
            {
                // With an alpha map, the tint switches to the albedo RGB carrying alpha intensity
                // as alpha: albedo white at strength 0.8 with alpha 0.5 gives (0.8, 0.8, 0.8,
                // 0.5).
                Color newAlphaColor = new Color(matDataInfo.albedo_color.r, matDataInfo.albedo_color.g, matDataInfo.albedo_color.b, matDataInfo.alpha_intensity);
                mat_value.SetColor("_Color", newAlphaColor);
                yield return StartCoroutine(LoadingMatWithTex(matname, mat_value, matDataInfo.alpha_mapname, "alphaTex"));
            }

            // The alphaTex download also writes _MainTex, so an albedo map loaded here replaces
            // it; with no albedo map, the alpha texture stays as the main texture.
            if (matDataInfo.albedo_mapname != null)
            {
                yield return StartCoroutine(LoadingMatWithTex(matname, mat_value, matDataInfo.albedo_mapname, "albedo"));
            }
            else
            {
                // The color-only step just caches the material and leaves an existing cache entry
                // alone.
                LoadingMatWithColor(matname, mat_value);
            }

            if (matDataInfo.reflect_mapname != null)
            {
                yield return StartCoroutine(LoadingMatWithTex(matname, mat_value, matDataInfo.reflect_mapname, "SpecTex"));
                // Set after the specular map loads, replacing the reflect_intensity value given
                // above.
                mat_value.SetFloat("_SpecInt", .2f);
            }
            else
            {
                LoadingMatWithColor(matname, mat_value);
            }

            // Ends the coroutine so the opaque setup below never runs for a transparent material.
            yield break;
        }

        // Opaque path: same specular setup, but _Color starts from albedo_color with alpha 1.
        shader_value = Shader.Find("Marmoset/Mobile/Bumped Specular IBL");
        mat_value = new Material(shader_value);

        mat_value.SetColor("_Color", matDataInfo.albedo_color);
        mat_value.SetColor("_SpecColor", matDataInfo.reflect_color);
        mat_value.SetFloat("_SpecInt", matDataInfo.reflect_intensity);

        if (matDataInfo.alpha_mapname != null)
        {
            yield return StartCoroutine(LoadingMatWithTex(matname, mat_value, matDataInfo.alpha_mapname, "alphaTex"));
        }

        if (matDataInfo.albedo_mapname != null)
        {
            // With an albedo texture, the tint becomes a fixed grey, so albedo strength and color
            // no longer affect _Color.
            mat_value.SetColor("_Color", new Color(.3529412f, .3529412f, .3529412f ,1f));
            yield return StartCoroutine(LoadingMatWithTex(matname, mat_value, matDataInfo.albedo_mapname, "albedo"));
        }
        else
        {
            LoadingMatWithColor(matname, mat_value);
        }
        if (matDataInfo.reflect_mapname != null)
        { 
            // Here _SpecInt is set before the download, so it holds even if the download fails.
            mat_value.SetFloat("_SpecInt", .2f);
            yield return StartCoroutine(LoadingMatWithTex(matname, mat_value, matDataInfo.reflect_mapname, "SpecTex"));
        }
        else
        {
            LoadingMatWithColor(matname, mat_value);
        }
    }

    /// <summary>
    /// Downloads one map and writes it to the slots matching type. On error it logs and returns
    /// without caching the material or calling callBack. On success it names and caches the
    /// material (first name wins) and then calls callBack if one was given.
    /// </summary>
    private IEnumerator LoadingMatWithTex(string matname, Material mat, string texPath, string type, System.Action callBack = null)
    {
        // An original URL containing the letter p selects the per-person base path built from it;
        // otherwise the normal AR base path is used and the original URL is appended below.
        string base_url = GloabalDataManager.dealOrginalUrl.Contains("p") ? PathHelper.AppHttpPersonUrlPath(GloabalDataManager.dealOrginalUrl) : PathHelper.AppHttpNormalARUrlPath();
        string net_url;
        // Both branches for a URL containing p give base_url + "/" + texPath; only the no-p case
        // inserts the original URL, e.g. base + "abc" + "/" + "tex.png".
        if ( GloabalDataManager.dealOrginalUrl.Contains("/") &&  GloabalDataManager.dealOrginalUrl.Contains("p"))
        {
            net_url = base_url + "/" + texPath;
        }
        else if (GloabalDataManager.dealOrginalUrl.Contains("p"))
        {

            net_url = base_url + '/' + texPath;
        }
        else
        {
            net_url = base_url + GloabalDataManager.dealOrginalUrl + '/' + texPath;
        }

        Debug.Log(net_url);
        // Closing before showing resets the progress page for each map.
        TTUIPage.ClosePage<DownLoadingBarPage>();
        TTUIPage.ShowPage<DownLoadingBarPage>();
        WWW www_tex = new WWW(net_url);
        // Polls once per frame and pushes the request progress into the bar, labelled with the
        // material name.
        while (!www_tex.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(www_tex.progress, matname + "贴图");
        }
        yield return www_tex;
        if (www_tex.error != null)
        {             
            Debug.Log(texPath + ' ' + www_tex.error);
            www_tex.Dispose();
            yield break;
        }
        else
        {
            Texture2D tex = www_tex.texture;
            // type is matched by substring and each test is independent, so one type string could
            // fill several slots; albedo, doubleSide and alphaTex all target _MainTex.
            if (type.Contains("normal"))
            {
                mat.SetTexture("_BumpMap", tex);
            }

            if (type.Contains("albedo"))
            {
                mat.SetTexture("_MainTex", tex);
            }

            if (type.Contains("doubleSide"))
            {
                mat.SetTexture("_MainTex", tex);
            }

            if (type.Contains("SpecTex"))
            {
                mat.SetTexture("_SpecTex", tex);
            }

            if (type.Contains("alphaTex"))
            {
                mat.SetTexture("_MainTex", tex);
            }
        }
        www_tex.Dispose();
        mat.name = matname;
        // Keeps the first cached material for a name; a later call with a different Material
        // object under the same name changes that object but not the cache entry.
        if (!(meshMatDic.ContainsKey(matname)))
        {
            meshMatDic.Add(matname, mat);
            Debug.LogFormat("Add mat  {0}", matname);
        }     

        if (callBack != null)       
            callBack();
    }


    /// <summary>
    /// Loader for LoadingMatVersionOne: no progress bar or callback, and the texture always goes to
    /// _MainTex. A failed download returns before caching, as in the other overload.
    /// </summary>
    private IEnumerator LoadingMatWithTex(string TexName, string matName, Material mat)
    {
        // Same base choice as the other overload but without its middle branch: an original URL
        // with p and no slash falls to the else case and is appended after the per-person path.
        string base_url = GloabalDataManager.dealOrginalUrl.Contains("p") ? PathHelper.AppHttpPersonUrlPath(GloabalDataManager.dealOrginalUrl) : PathHelper.AppHttpNormalARUrlPath();
        string net_url;
        if (GloabalDataManager.dealOrginalUrl.Contains("/") && GloabalDataManager.dealOrginalUrl.Contains("p"))
        {
            net_url = base_url + "/" + TexName;
        }
        else
        {

            net_url = base_url + GloabalDataManager.dealOrginalUrl + '/' + TexName;
        }


        
        Debug.LogFormat("====================== {0}", net_url);
       
        WWW www_tex = new WWW(net_url);
        yield return www_tex;

        if (www_tex.error != null)
        {            
            Debug.Log(net_url + "!!!!!!!! " + www_tex.error);
            www_tex.Dispose();
            yield break;
        }

        Debug.LogFormat("**** texture url {0}", net_url);
        Texture2D tex = www_tex.texture;

        mat.SetTexture("_MainTex", tex);
        www_tex.Dispose();

        if (!(meshMatDic.ContainsKey(matName)))
        {
            meshMatDic.Add(matName, mat);
            Debug.LogFormat("Add mat  {0}", matName);
        }   
    }



    /// <summary>
    /// 可反射
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    Texture2D NormalMap(Texture2D source)
    {
        // Builds a mipmapped ARGB32 texture packing source green into green and source red into
        // alpha, with red and blue zeroed: a source pixel (0.2, 0.7, 0.9, 1) becomes (0, 0.7, 0,
        // 0.2).
        Texture2D normalTexture = new Texture2D(source.width, source.height, TextureFormat.ARGB32, true);
        Color color = new Color();

        for (int x = 0; x < source.width; x++)
        {
            for (int y = 0; y < source.height; y++)
            {
                color.r = 0;
                color.g = source.GetPixel(x, y).g;
                color.b = 0;
                color.a = source.GetPixel(x, y).r;

                normalTexture.SetPixel(x, y, color);
            }
        }

        normalTexture.Apply();
        return normalTexture;
    }
    /// <summary>
    /// Caches a material that has no texture; when the name is already present, it only assigns the
    /// name.
    /// </summary>
    private void LoadingMatWithColor(string matname, Material mat)
    {        
        mat.name = matname;
        if (!meshMatDic.ContainsKey(matname))      
            meshMatDic.Add(matname, mat);        
    }


    /// <summary>
    /// Reads the five sections alpha, albedo, reflectivity, gloss and normal by key, so each must
    /// exist in data. Albedo and alpha fall back to white; the other three go through
    /// SetShaderInfo.
    /// </summary>
    void ReadJsonMatData(JsonData data, ref ShaderDetailInfo shaderInfo)
    {
        DetailInfo alpha = new DetailInfo();
        DetailInfo albedo = new DetailInfo();
        DetailInfo reflectivity = new DetailInfo();
        DetailInfo gloss = new DetailInfo();
        DetailInfo normal = new DetailInfo();

        JsonData alphaData = data["alpha"];
        JsonData albedoData = data["albedo"];
        JsonData reflectivityData = data["reflectivity"];
        JsonData glossData = data["gloss"];
        JsonData normalData = data["normal"];

        // Strength is read as a percentage: 80 becomes 0.8, and a missing value counts as 1 for
        // albedo.
        albedo.strength = ReturnStrength(albedoData) == -1 ? 1 : (ReturnStrength(albedoData) / 100);
        float[] albedoColor = ReturnColor(albedoData);
        if (albedoColor != null)
        {

            // JSON colors are 0–255 per channel: [255, 128, 0] becomes (1, about 0.5, 0, 1).
            albedo.color = new Color(albedoColor[0] / 255, albedoColor[1] / 255, albedoColor[2] / 255, 1f);
        }
        else
        {
            // This fallback keeps albedoColor non-null, because the alpha step below reads its
            // channels.
            albedoColor = new float[3] { 255f, 255f, 255f } ;
            albedo.color = Color.white;
        }


        // A missing map key yields null, which passes this test, so mapName stays null in that
        // case.
        if (ReturnMapName(albedoData) != string.Empty)
        {
            albedo.mapName = ReturnMapName(albedoData);
        }


        alpha.strength = (ReturnStrength(alphaData) == -1) ? 1 : (ReturnStrength(alphaData) / 100);
        float[] alphaColor = ReturnColor(alphaData);
        if (alphaColor != null)
        {
            alpha.color = new Color(albedoColor[0] / 255, albedoColor[1] / 255, albedoColor[2] / 255, alpha.strength);
        }
        else
        {
            alpha.color = Color.white;
        }
        if (ReturnMapName(alphaData) != string.Empty)
        {
            alpha.mapName = ReturnMapName(alphaData);
        }

        SetShaderInfo(ref reflectivity, reflectivityData);
        SetShaderInfo(ref gloss, glossData);
        SetShaderInfo(ref normal, normalData);

        // These keys are the ones MatDataInfo reads later; shaderInfo must be fresh, since Add
        // throws on an existing key.
        shaderInfo.shaderDic.Add("alpha", alpha);
        shaderInfo.shaderDic.Add("albedo", albedo);
        shaderInfo.shaderDic.Add("reflectivity",reflectivity);
        shaderInfo.shaderDic.Add("gloss", gloss);
        shaderInfo.shaderDic.Add("normal", normal);

        shaderInfo.unlitDiffuse = ReturnUnlitDiffuse(data);
        shaderInfo.cullBackFaces = ReturnCullBackFaces(data);
    }

    /// <summary>
    /// Same parsing as the albedo block, but a missing strength becomes 0; with no strength key,
    /// reflect_color comes out black (0, 0, 0, 1).
    /// </summary>
    void SetShaderInfo(ref DetailInfo detailInfo , JsonData jsonData)
    {
        detailInfo.strength = ReturnStrength(jsonData) == -1 ? 0 : (ReturnStrength(jsonData) / 100);
        float[] color = ReturnColor(jsonData);
        if (color != null)
        {
            detailInfo.color = new Color(color[0] / 255, color[1] / 255, color[2] / 255,1f);
        }
        else
        {
            detailInfo.color = Color.white;
        }

        if (ReturnMapName(jsonData) != string.Empty)
        {
            detailInfo.mapName = ReturnMapName(jsonData);
        }
    }

    /// <summary>
    /// Returns -1 as the absent marker. The value goes through int.Parse, so strength must be a
    /// whole number: "80" works, "80.5" throws a FormatException.
    /// </summary>
    float ReturnStrength(JsonData json_value)
    {
        if (((IDictionary)json_value).Contains("strength"))       
            return int.Parse(json_value["strength"].ToString());        
        return -1;
    }

    string ReturnMapName(JsonData json_value)
    {
        if (((IDictionary)json_value).Contains("map"))      
            return json_value["map"].ToString();      
        return null;
    }

    /// <summary>
    /// jsonData的color标签获取颜色数组
    /// </summary>
    /// <param name="json_value"></param>
    /// <returns>获取失败则返回null</returns>
    float[] ReturnColor(JsonData json_value)
    {
        
        if (((IDictionary)json_value).Contains("color"))
        {
            // Reads the first three entries of the color array as RGB; any further entries are
            // ignored.
            float[] color_value = new float[3];
            JsonData colorArr = json_value["color"];
            for (int i = 0; i < 3; i++)
            {
                color_value[i] = float.Parse(colorArr[i].ToString());
            }
            return color_value;
        }
        return null;
    }

    /// <summary>
    /// Both this flag and unlitDiffuse default to 1 when the key is missing.
    /// </summary>
    int ReturnCullBackFaces(JsonData json_value)
    {
        if (((IDictionary)json_value).Contains("cullBackFaces"))       
            return int.Parse(json_value["cullBackFaces"].ToString());               
        return 1;
    }

    int ReturnUnlitDiffuse(JsonData json_value)
    {
        if (((IDictionary)json_value).Contains("unlitDiffuse"))        
            return int.Parse(json_value["unlitDiffuse"].ToString());              
        return 1;
    }

}
