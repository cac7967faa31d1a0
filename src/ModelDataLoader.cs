/*
 * Downloads a model's meta file and asset bundle from a server, then places, scales and
 * re-materials the model for one of two AR display modes. Start runs InitData, which picks a base
 * URL, sets up an ARMatInfor and starts LoadJson. LoadJson saves the meta text under
 * persistentDataPath. ReadJsonARmat parses it into trans and loads materials, then LoadModel
 * fetches the bundle, instantiates its static prefab inactive and hands it to ResetTargetPos,
 * which centers it and starts WaitingCalculate for rotation, scale, parenting and material swaps.
 * The fields trans, matsNum, isDaeData, shadowPlane and shadowCamera carry results between these
 * stages, so the stages must run in this order.
 */
using System.IO;
using System.Text;
using TinyTeam.UI;
using GarlaLia;
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using System.Collections.Generic;

public class ModelDataLoader : MonoBehaviour
{

    /// <summary>
    /// Added in InitData; in WaitingCalculate it supplies replacement materials, looked up by name.
    /// </summary>
    private ARMatInfor _ARMatInfor;
    /// <summary>
    /// Filled from meta.json by ReadJsonARmat; its rotation fields set the orientation in
    /// WaitingCalculate and choose the measuring axis in ResetTargetPos.
    /// </summary>
    public transformMatrix trans;

    [SerializeField]
    private ModelDataShowType _modelShowType;
    public SetMaterialRenderingMode set_material_cs;

    private GameObject loadingPersonObj;
    /// <summary>
    /// Number of material names read from the meta file; it stays -1 when the file lists none, so
    /// the swap loops in WaitingCalculate then run zero times.
    /// </summary>
    private int matsNum = -1;
    /// <summary>
    /// Set in LoadModel when the prefab has a child named mesh; it switches later steps to
    /// SkinnedMeshRenderer and skips the bounds and shadow work in ResetTargetPos.
    /// </summary>
    private bool isDaeData = false;

    /// <summary>
    /// Created by ResetTargetPos only in Kudan mode; WaitingCalculate moves the plane and camera
    /// only when shadowPlane is non-null.
    /// </summary>
    private GameObject shadowPlane;
    private GameObject shadowCamera;

    // Use this for initialization
    void Start()
    {
        InitData();
    }

    void InitData()
    {
        DownLoadManager.Instance.RegistDwebLoadingManager(this);

        // A value containing "p" selects the per-person head path built from that value; any other
        // value uses the fixed AR path, and LoadJson appends the value to it.
        string base_url = GloabalDataManager.dealOrginalUrl.Contains("p") ? PathHelper.AppHttpPersonUrlPath(GloabalDataManager.dealOrginalUrl) : PathHelper.AppHttpNormalARUrlPath();

        _ARMatInfor = gameObject.AddComponent<ARMatInfor>();
        // The completion callback does nothing; materials are loaded later, when ReadJsonARmat
        // calls into the same ARMatInfor.
        _ARMatInfor.RegistMatData(set_material_cs, () =>
        {
        });
        // Starts the chain that continues through ReadJsonARmat, LoadModel, ResetTargetPos and
        // WaitingCalculate.
        StartCoroutine("LoadJson", base_url);
    }

    private IEnumerator LoadJson(string base_url)
    {
        TTUIPage.ShowPage<DownLoadingBarPage>();

        string download_json_url;

        if (GloabalDataManager.dealOrginalUrl.Contains("p"))
        {
            // Person bases already contain the id, so only the file name is added; the timestamp
            // query makes the request URL differ from one second to the next.
            download_json_url = base_url + "/meta.txt?" + DateTime.Now.ToString("yyyyMMddHHmmss");
        }
        else
        {
            download_json_url = base_url + GloabalDataManager.dealOrginalUrl + "/meta.txt?" + DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        Debug.Log("=====download_json_url:" + download_json_url);
        WWW www_json = new WWW(download_json_url);
        // Polls at each frame end so the progress bar follows the download; the yield after the
        // loop returns at once because the request is already done.
        while (!www_json.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(www_json.progress, "json文件");
        }
		
        yield return www_json;
		
        if (www_json.error == null)
        {
            // The local copy mirrors the id under persistentDataPath; for example, an id of abc
            // writes to persistentDataPath/abc/meta.json, the same path ReadJsonARmat reads below.
            string local_dir = Application.persistentDataPath + "/" + GloabalDataManager.dealOrginalUrl;
            // Stops before anything is written when the id resolves outside persistentDataPath,
            // for example through .. segments.
            if (!IsInsideFolder(Application.persistentDataPath, local_dir))
            {
                ToolSingleManager.ServerResourceError();
                print(download_json_url + " error: invalid local path");
                yield break;
            }
            string txtInfos = www_json.text;
            CopyFile(local_dir, "meta.json", txtInfos);
        }
        else
        {
            // For person ids a failed fetch shows the LoadingPerson prefab instead of the server
            // error, and the chain stops in both cases.
            if (GloabalDataManager.dealOrginalUrl.Contains("p"))
            {
                loadingPersonObj = (GameObject)Instantiate(Resources.Load("melrolia/LoadingPerson"));
                yield break;
            }
            else
            {
                ToolSingleManager.ServerResourceError();
                print(download_json_url + " error: " + www_json.error);
                yield break;
            }
        }

        // Waits for parsing and material loading so that trans and matsNum are set before the
        // model is placed.
        yield return StartCoroutine(ReadJsonARmat(Application.persistentDataPath + "/" + GloabalDataManager.dealOrginalUrl + "/meta.json"));

        string download_unity3d_url;

        if (GloabalDataManager.dealOrginalUrl.Contains("p"))
        {
            // With a slash, only the part after the first slash is appended; for example, ord/p12
            // makes a base ending in ord/head/p12 and a bundle path ending in ord/head/p12/p12.
            if (GloabalDataManager.dealOrginalUrl.Contains("/") && GloabalDataManager.dealOrginalUrl.Contains("p"))
            {
                string head_str = GloabalDataManager.dealOrginalUrl;
                string projid = head_str.Substring(head_str.IndexOf("/") + 1);
                download_unity3d_url = base_url + "/" + projid;
            }
            else
            {
                download_unity3d_url = base_url + "/" + GloabalDataManager.dealOrginalUrl;
            }
        }
        else
        {
            // Normal ids repeat the id as both the folder and the file stem, so abc gives base
            // plus abc/abc; LoadModel then adds the platform suffix.
            download_unity3d_url = base_url + GloabalDataManager.dealOrginalUrl + "/" + GloabalDataManager.dealOrginalUrl;
        }
        StartCoroutine("LoadModel", download_unity3d_url);
    }

    private IEnumerator LoadModel(string path)
    {
        // Closes the JSON progress page; it is shown again below for the bundle download.
        TTUIPage.ClosePage<DownLoadingBarPage>();

        // Counts each distinct bundle path once per session in the PlayerPrefs key WCache; the
        // in-memory dictionary keeps a repeat load from counting twice.
        if (!GloabalDataManager._wwwCacheDic.ContainsKey(path))
        {
            if (PlayerPrefs.HasKey("WCache"))
            {
                int count = PlayerPrefs.GetInt("WCache") + 1;
                PlayerPrefs.SetInt("WCache", count);
                Debug.LogFormat("---------------- sum {0}", count);
            }
            else
            {
                PlayerPrefs.SetInt("WCache", 1);
            }
            GloabalDataManager._wwwCacheDic.Add(path, 1);
        }


        // When more than five distinct bundles have been counted, the Unity cache and the
        // dictionary are cleared and the count restarts at 1; starting with no key, the sixth new
        // path takes WCache to 6 and triggers the clear.
        if (PlayerPrefs.HasKey("WCache") && PlayerPrefs.GetInt("WCache") > 5)
        {
            Debug.LogFormat("---------------- sum delect");
            PlayerPrefs.SetInt("WCache", 1);
            Caching.ClearCache();
            GloabalDataManager._wwwCacheDic.Clear();
        }


        TTUIPage.ShowPage<DownLoadingBarPage>();

        Debug.LogFormat("4Dweb Down Url{0}", path + GloabalDataManager.platform_info + "_v2.unity3d");

        // The bundle URL is the path plus the platform suffix and _v2.unity3d, followed by a
        // timestamp query.
        string target_loadUnity3dPath = path + GloabalDataManager.platform_info + "_v2.unity3d" + "?" + DateTime.Now.ToString("yyyMMddHHmmss");

        Debug.Log("+++++++++++," + target_loadUnity3dPath);

        // Loads through Unity's asset bundle cache with version 2; progress is polled each frame,
        // as for the JSON download.
        WWW www = WWW.LoadFromCacheOrDownload(target_loadUnity3dPath, 2);
        while (!www.isDone)
        {
            yield return Yielders.endOfFrame;
            DownLoadingBarPage.Instance.SetProgressBarValue(www.progress, "u3d文件");     
        }
        yield return www;
      
        // Errors follow the same split as the JSON step: person ids get the LoadingPerson prefab
        // and other ids get the server error, and the request is disposed in both cases.
        if (www.error != null)
        {
            if(GloabalDataManager.dealOrginalUrl.Contains ("p"))
            {
                loadingPersonObj = (GameObject)Instantiate(Resources.Load("melrolia/LoadingPerson"));
                TTUIPage.ClosePage<DownLoadingBarPage>();
                www.Dispose();
                yield break;
            }
            else
            {
                TTUIPage.ClosePage<DownLoadingBarPage>();
                ToolSingleManager.ServerResourceError();
                print(path + " error: " + www.error);
                www.Dispose();
                yield break;
            }
        }
        else
        {
            // Only a bundle that holds an asset named static is shown; any other bundle is
            // unloaded and the loader ends.
            if (www.assetBundle.Contains("static"))
            {
                ToolSingleManager.SetCacheSize(www.bytesDownloaded);

                Vuforia.QRCodeTrackableEventHandler.isCatchModle = true;

                AssetBundleRequest request = www.assetBundle.LoadAssetAsync("static", typeof(GameObject));
                yield return request;

                GameObject pre_Static = (GameObject)request.asset;

                // Creates the global root that WaitingCalculate parents the model under and then
                // resets and configures.
                GloabalDataManager.instance_Qr_code_GO = new GameObject();
                GloabalDataManager.instance_Qr_code_GO.name = "4DwebObject";

                // Instantiated at the prefab's own position and rotation.
                GameObject Dweb_object = (GameObject)Instantiate(pre_Static, pre_Static.transform.position, pre_Static.transform.rotation);
                Dweb_object.name = "static_4Dweb_item";

                // A child named mesh marks isDaeData content; the first shared material of every
                // skinned renderer is renamed so WaitingCalculate can match that name in
                // ARMatInfor.
                if (Dweb_object.transform.Find("mesh"))
                {
                    SkinnedMeshRenderer[] skinnedMeshRenderers = Dweb_object.transform.GetComponentsInChildren<SkinnedMeshRenderer>();

                    for (int j = 0; j < skinnedMeshRenderers.Length; j++)
                    {
                        skinnedMeshRenderers[j].sharedMaterials[0].name = "mesh_Material_u1_v1";
                    }

                    isDaeData = true;

                    Dweb_object.transform.localScale = new Vector3(1, 1, 1);
                    // Skinned content gets a unit scale and a half turn about Y before it is
                    // measured.
                    Dweb_object.transform.eulerAngles = new Vector3(0, 180, 0);
                }

                // Stays inactive until WaitingCalculate activates it after placement and the
                // material swaps.
                Dweb_object.SetActive(false);

                // Unload(false) frees the bundle but keeps the instantiated object and the assets
                // it already loaded.
                www.assetBundle.Unload(false);
                www.Dispose();

                ResetTargetPos(Dweb_object);
            }
            else
            {
                www.assetBundle.Unload(false);
                www.Dispose();
                TTUIPage.ClosePage<DownLoadingBarPage>();
            }
        }

        // Frees assets that are no longer referenced now that the bundle is unloaded.
        Resources.UnloadUnusedAssets();
        yield break;
    }

    /// <summary>
    /// Final placement step, started by ResetTargetPos: it sets the rotation from trans, scales the
    /// model to a fixed size, parents it under the global root, swaps materials, then shows it in
    /// the chosen display mode.
    /// </summary>
    private IEnumerator WaitingCalculate(GameObject target)
    {
        if (GloabalDataManager.dealOrginalUrl.Contains("p"))
        {
            if (isDaeData)
            {
                target.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            }
            else
            {
                // Person models that are not skinned keep the meta X rotation and get a fixed 270
                // degree yaw; for example, rot_x 90 gives (90, 270, 0).
                target.transform.localRotation = Quaternion.Euler(new Vector3(trans.rot_x, 270, 0));
            }
        }
        else
        {
            if (_modelShowType == ModelDataShowType.Vuforia)
            {
                // Yaw adds camerarotation, a half turn and rot_y, and Kudan mode subtracts another
                // 90 degrees; for example, camerarotation 0 and rot_y 30 give 210 in Vuforia mode
                // and 120 in Kudan mode.
                target.transform.localRotation = Quaternion.Euler(new Vector3(trans.rot_x, trans.camerarotation + 180 + trans.rot_y, 0));
            }
            else
            {
                target.transform.localRotation = Quaternion.Euler(new Vector3(trans.rot_x, trans.camerarotation + 180 + trans.rot_y - 90, 0));
            }
        }

        // ReturnScaleSizeBounds makes the largest side 80 units; Kudan mode also multiplies by the
        // global modle_ScaleSize.
        var scale_value = _modelShowType == ModelDataShowType.Vuforia ? ReturnScaleSizeBounds(target) : ReturnScaleSizeBounds(target) * GloabalDataManager.modle_ScaleSize;

        target.transform.localScale = new Vector3(scale_value, scale_value, scale_value);
        // Keeps only the height, scaled with the model, so the lift set in ResetTargetPos stays in
        // proportion; for example, y 0.5 at scale 40 becomes 20.
        target.transform.position = new Vector3(0, target.transform.position.y * scale_value, 0);

        //阴影适配
        if (shadowPlane != null)
        {
            // An X rotation within one degree of 90 or 270 counts as lying on its side: the shadow
            // plane moves along local Z instead of Y, and the plane and camera are tilted by rot_x
            // in opposite directions.
            float x_asixAngle = Mathf.Abs(trans.rot_x);
            //若为正侧立
            if (Mathf.Abs(x_asixAngle - 90f) < 1 || Mathf.Abs(x_asixAngle - 270f) < 1)
            {
                SlamController.Instance.isChangAsixX = true;
                // Divides by scale_value because the plane is a child of target, whose local scale
                // is scale_value; for example, y 20 at scale 40 gives -0.5.
                shadowPlane.transform.localPosition = new Vector3(0, 0, -target.transform.position.y / scale_value);
                shadowPlane.transform.localEulerAngles = shadowPlane.transform.localEulerAngles + new Vector3(trans.rot_x, 0, 0);
                shadowCamera.transform.localEulerAngles = shadowCamera.transform.localEulerAngles - new Vector3(trans.rot_x, 0, 0);
            }
            //若为X轴存在角度
            else
            {
                SlamController.Instance.isChangAsixX = false;
                shadowPlane.transform.localPosition = new Vector3(0, -target.transform.position.y / scale_value, 0);
            }
        }

        // In Kudan mode this becomes a container under the root that later holds the model; in
        // Vuforia mode it is destroyed right away.
        GameObject child_go = new GameObject();
        if (_modelShowType == ModelDataShowType.Kudan)
        {
            child_go.name = "container";
            ToolSingleManager.SetTargetLayer(9, target);
            child_go.transform.SetParent(GloabalDataManager.instance_Qr_code_GO.transform, false);
            
        }
        else
        {
            Destroy(child_go);
        }

        // worldPositionStays is false, so the local rotation, scale and position set above are
        // kept under the root.
        target.transform.SetParent(GloabalDataManager.instance_Qr_code_GO.transform, false);

        // The root is reset to identity, and the controller gets that same identity pose as its
        // start values, plus the model's height as its Z offset.
        GloabalDataManager.instance_Qr_code_GO.AddComponent<ShowModleController>();
        GloabalDataManager.instance_Qr_code_GO.transform.localScale = new Vector3(1, 1, 1);
        GloabalDataManager.instance_Qr_code_GO.transform.localPosition = new Vector3(0, 0, 0);

        GloabalDataManager.instance_Qr_code_GO.GetComponent<ShowModleController>().show_Z_Axis_offset = target.transform.position.y;
        GloabalDataManager.instance_Qr_code_GO.GetComponent<ShowModleController>().start_scale = new Vector3(1, 1, 1);
        GloabalDataManager.instance_Qr_code_GO.GetComponent<ShowModleController>().start_postion = new Vector3(0, 0, 0);
        GloabalDataManager.instance_Qr_code_GO.GetComponent<ShowModleController>().start_eulerAngle = Vector3.zero;

        //AR 换材质装备
        if (isDaeData)
        {
            // Each shared material is replaced by the ARMatInfor material of the same name when
            // one exists; the array is edited and then reassigned because sharedMaterials returns
            // a copy of the array.
            SkinnedMeshRenderer[] skinnedMeshRenderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();

            for (int j = 0; j < skinnedMeshRenderers.Length; j++)
            {
                Material[] mat_s = skinnedMeshRenderers[j].sharedMaterials; //materials 返回实体的  不可修改  sharedMaterials 返回引用的

                for (int k = 0; k < skinnedMeshRenderers[j].sharedMaterials.Length; k++)
                {
                    // The lookup runs matsNum times, so nothing is swapped when the meta file
                    // listed no materials.
                    for (int i = 0; i < matsNum; i++)
                    {
                        Material newMat = _ARMatInfor.ReturnMaterial(mat_s[k].name);
                        if (newMat != null)
                        {
                            mat_s[k] = newMat;
                        }
                    }
                }
                skinnedMeshRenderers[j].sharedMaterials = mat_s;
            }
        }
        else
        {
            // The same swap applies to plain MeshRenderers on content that is not skinned.
            MeshRenderer[] meshRenderer = target.GetComponentsInChildren<MeshRenderer>();
            for (int j = 0; j < meshRenderer.Length; j++)
            {
                Material[] mat_s = meshRenderer[j].sharedMaterials; //materials 返回实体的  不可修改  sharedMaterials 返回引用的
                for (int k = 0; k < meshRenderer[j].sharedMaterials.Length; k++)
                {
                    for (int i = 0; i < matsNum; i++)
                    {
                        Material newMat = _ARMatInfor.ReturnMaterial(mat_s[k].name);
                        if (newMat != null)
                        {
                            mat_s[k] = newMat;
                        }
                    }
                }
                meshRenderer[j].sharedMaterials = mat_s;
            }
        }

        yield return Yielders.endOfFrame;

        // Vuforia activates the model and shows it through the controller; Kudan moves it into the
        // inactive container, hands the root to SlamController, adds the markerless driver and
        // sets the root's starting position.
        if (_modelShowType == ModelDataShowType.Vuforia)
        {
            target.SetActive(true);
            target.GetComponentInParent<ShowModleController>().ShowTypeForDweb();
        }
        else
        {
            target.transform.SetParent(child_go.transform, false);
            child_go.SetActive(false);           
            child_go.transform.localPosition = new Vector3(0, 1200, 1200);

            target.SetActive(true);

            SlamController.Instance.SetChildTrans(child_go.transform.parent);

            GloabalDataManager.instance_Qr_code_GO.AddComponent<Kudan.AR.MarkerlessTransformDriver>();

            GloabalDataManager.instance_Qr_code_GO.transform.position = new Vector3(12000, 120, 1200);

        }

        // Puts the whole root, not just the model, on layer 9.
        ToolSingleManager.SetTargetLayer(9, GloabalDataManager.instance_Qr_code_GO);

        TTUIPage.ClosePage<DownLoadingBarPage>();
    }

    /// <summary>
    /// Values parsed from meta.json; in this class only rot_x, rot_y and camerarotation are read.
    /// </summary>
    public class transformMatrix
    {
        public float center_x;
        public float center_y;
        public float center_z;

        //vuforia 高度
        public float groundHeight;
        public float zoomX;
        public float zoomY;
        public float zoomZ;
        public float rot_x;
        public float rot_y;
        public float rot_z;
        public float camerarotation;
        
    }

    /// <summary>
    /// Parses the saved meta.json into trans, stores the global model metadata and starts material
    /// loading; LoadJson waits for it, so matsNum and the materials are ready before LoadModel
    /// runs.
    /// </summary>
    IEnumerator ReadJsonARmat(string path)
    {
        StreamReader sr = new StreamReader(path, Encoding.UTF8);
        string str = sr.ReadToEnd();
        sr.Close();

        JsonData parm = JsonMapper.ToObject(str);

        trans = new transformMatrix();
        // Center and zoom values are rounded to two decimals, so 1.23456 becomes 1.23; ground and
        // the rotations are kept as parsed.
        trans.center_x = (float)Math.Round(float.Parse(parm["centerX"].ToString()), 2);
        trans.center_y = (float)Math.Round(float.Parse(parm["centerY"].ToString()), 2);
        trans.center_z = (float)Math.Round(float.Parse(parm["centerZ"].ToString()), 2);
        trans.zoomX = (float)Math.Round(float.Parse(parm["zoomX"].ToString()), 2);
        trans.zoomY = (float)Math.Round(float.Parse(parm["zoomY"].ToString()), 2);
        trans.zoomZ = (float)Math.Round(float.Parse(parm["zoomZ"].ToString()), 2);
        trans.groundHeight = float.Parse(parm["ground"].ToString());
        trans.rot_x = float.Parse(parm["rotation"][0].ToString());
        trans.rot_y = float.Parse(parm["rotation"][1].ToString());
        trans.rot_z = float.Parse(parm["rotation"][2].ToString());

        // cameraRotation is optional; without it, camerarotation stays 0.
        if (((IDictionary)parm).Contains("cameraRotation"))
        {
            trans.camerarotation = float.Parse(parm["cameraRotation"].ToString());
        }

        FourDwebData fourDwebData = new FourDwebData();
        // metadata is optional; without it, the global model data is left as it was.
        if (JsonDataContainsKey(parm, "metadata"))
        {
            JsonData metDataparm = parm["metadata"];

            fourDwebData.modelName = metDataparm["modelName"].ToString();
            fourDwebData.modelType = metDataparm["modelType"].ToString();
            fourDwebData.author = metDataparm["author"].ToString();
            fourDwebData.modeluuId = metDataparm["modeluuid"].ToString();
            fourDwebData.thumbnail_url = metDataparm["thumbnail"].ToString();

            GloabalDataManager._FourDwebData = fourDwebData;

            // Requests the viewer page for this model and waits for the reply, whose content is
            // not read.
            string url = "http://viewer.example/model/viewModel?modelUUId=" + fourDwebData.modeluuId + "&type=4";

            WWW read_url = new WWW(url);
            yield return read_url;
        }
        else
        {
            fourDwebData = null;
        }

        // ARMats is an object keyed by material name; keys containing defaultMaterialName become
        // defaultMat, and every ? and : becomes _, so Mat:01? becomes Mat_01_.
        if (((IDictionary)parm).Contains("ARMats"))  //ARMat有四个参数  需计算旋转角度
        {
            JsonData matparm = parm["ARMats"];

            IDictionary dict = matparm;

            List<string> matName = new List<string>();
            foreach (string mat in dict.Keys)
            {
                string str0 = mat;
                if (str0.Contains("defaultMaterialName"))
                {
                    str0 = "defaultMat";
                }

                if (str0.Contains("?"))
                {
                    str0 = str0.Replace("?", "_");
                }
                if (str0.Contains(":"))
                {
                    str0 = str0.Replace(":", "_");
                }
                matName.Add(str0);
            }
            // Set to the number of keys; this count drives the lookup loops in WaitingCalculate.
            matsNum = matName.Count; //实际大于mats sharedMaterials 数量
                                     //使用自定义材质
            yield return StartCoroutine(_ARMatInfor.LoadingMat(matName, matparm));
        }
        else if (((IDictionary)parm).Contains("materials"))  //Mats有3个参数
        {
            //使用自定义材质
            JsonData _matparm = parm["materials"];
            // The materials form is an array; each element's name field is collected as JsonData
            // and passed on with the array.
            ArrayList materialName = new ArrayList();
            for (int j = 0; j < _matparm.Count; j++)
            {
                materialName.Add(_matparm[j]["name"]);
            }
            matsNum = materialName.Count;
            // When neither ARMats nor materials is present, matsNum stays -1 and no materials
            // load.
            yield return StartCoroutine(_ARMatInfor.LoadingMatVersionOne(materialName, _matparm));
        }
        yield return Yielders.endOfFrame;
    }

    //重置AR模型位置
    void ResetTargetPos(GameObject target)
    {
        // Saves the pose and resets it to identity so the renderer bounds are measured unrotated
        // and unscaled.
        Transform trans = target.transform;
        Vector3 targetPos = trans.position;        //保存模型位置
        Quaternion targetRot = trans.rotation;     //保存模型旋转
        Vector3 targetScale = trans.localScale;    //保存模型大小

        trans.position = Vector3.zero;             //重置根节点位置
        trans.rotation = Quaternion.Euler(Vector3.zero);
        trans.localScale = Vector3.one;

        Vector3 center = Vector3.zero;
        List<Vector3> listMax = new List<Vector3>();
        List<Vector3> listMin = new List<Vector3>();
        Vector3 tmpTotalMinPos = Vector3.zero, tmpTotalMaxPos = Vector3.zero;
        // Skinned content skips all bounds and shadow work and goes straight to WaitingCalculate.
        if (!isDaeData)
        {
            Renderer[] renderers = trans.GetComponentsInChildren<Renderer>();

            //遍历所有坐标 得到平均坐标
            foreach (Renderer r in renderers)
            {
                center += r.bounds.center;
                tmpTotalMaxPos += r.bounds.max; //y 轴上边界
                tmpTotalMinPos += r.bounds.min;  //y 轴下边界

                listMax.Add(r.bounds.max);
                listMin.Add(r.bounds.min);
                Debug.LogFormat("name {0} minvalue {1}", r.gameObject.name, r.bounds.min);
            }
            // center is the mean of the renderer centers, so centers at x 0 and x 2 give 1; it
            // seeds the combined bounds below.
            center /= renderers.Length;
            tmpTotalMaxPos /= renderers.Length; //y 轴上边界
            tmpTotalMinPos /= renderers.Length;


            //模型总长宽高
            Bounds bounds = new Bounds(center, Vector3.zero);

            //遍历所有坐标 得到平均坐标
            foreach (Renderer r in renderers)
            {
                // Grows the box to cover every renderer; its center is later subtracted from the
                // children.
                bounds.Encapsulate(r.bounds);
            }

            trans.position = targetPos;             //保存模型位置
            trans.rotation = targetRot;     //保存模型旋转
            trans.localScale = targetScale;    //保存模型大小

            foreach (Transform items in trans)
            {
                // Moves each direct child by the measured center so the combined box sits on the
                // root pivot; the pose was already restored above.
                items.position -= bounds.center;
            }

            float item_value;

            // With no X rotation the vertical extent comes from the Y extremes, otherwise from the
            // Z extremes; the root is raised by half of it, so top 2 and bottom -1 give 1.5.
            if (this.trans.rot_x == 0)
            {

                //y 轴上边界
                float topPos = GetVe3ListMinOrMax(0, listMax, true);
                //y 轴下边界
                float bottomPos = GetVe3ListMinOrMax(0, listMin, false);
                float height = Mathf.Abs(topPos - bottomPos) * 0.5f;
                trans.transform.position = new Vector3(0, height, 0);

                item_value = bottomPos;
                Debug.LogFormat("========== Y min {0}  ", bottomPos);
            }
            else
            {

                //z 轴上边界
                float topPos = GetVe3ListMinOrMax(1, listMax, true);
                //z 轴下边界
                float bottomPos = GetVe3ListMinOrMax(1, listMin, false);
                float height = Mathf.Abs(topPos - bottomPos) * 0.5f;
                trans.transform.position = new Vector3(0, height, 0);

                item_value = bottomPos;

                Debug.LogFormat("========== Z min {0}  ", bottomPos);
            }


            if (_modelShowType == ModelDataShowType.Kudan)
            {
                shadowPlane = Instantiate(SlamController.Instance._shadowPlane);
                shadowPlane.transform.SetParent(target.transform, false);
                // The plane scale is the larger of the X and Y extents times 0.18; a 10 by 4 box
                // gives 1.8 on X and Z.
                float shadow_plane_scale_factor = bounds.size.x > bounds.size.y ? bounds.size.x : bounds.size.y;
                shadow_plane_scale_factor = (shadow_plane_scale_factor) * 0.18f;
                shadowPlane.transform.localScale = new Vector3(shadow_plane_scale_factor, 1, shadow_plane_scale_factor);
                // The plane sits at the measured bottom, in target's local space.
                shadowPlane.transform.localPosition = new Vector3(0, item_value, 0);


                shadowCamera = Instantiate(SlamController.Instance._shadowCam).gameObject;
                shadowCamera.transform.SetParent(target.transform, false);



                shadowPlane.name = SlamController.Instance._shadowPlane.name;
                shadowCamera.name = SlamController.Instance._shadowCam.name;

                //自适应添加阵影
                SlamController.Instance.RegistShadowGo(shadowPlane, shadowCamera.GetComponent<Camera>());

                shadowPlane.SetActive(true);
                shadowCamera.SetActive(true);

            }

        }

        // Runs for both kinds of content, after any shadow objects exist, so WaitingCalculate can
        // align them.
        StartCoroutine("WaitingCalculate", target);
    }

    /// <summary>
    /// Returns the largest or smallest Y when axis is 0, and Z for any other axis; index 0 seeds
    /// the result, so value needs at least one element. For example, Y values 1, 3 and 2 give 3 for
    /// max and 1 for min.
    /// </summary>
    float GetVe3ListMinOrMax(int axis, List<Vector3> value, bool isMax)
    {
        float ret = default(float);

        if (axis == 0)
        {
            ret = value[0].y;
            for (int i = 0; i < value.Count; i++)
            {
                if (isMax)
                {
                    if (value[i].y >= ret)
                    {
                        ret = value[i].y;
                    }
                }
                else
                {
                    if (value[i].y <= ret)
                    {
                        ret = value[i].y;
                    }
                }
            }
        }
        else
        {
            ret = value[0].z;

            for (int i = 0; i < value.Count; i++)
            {
                if (isMax)
                {
                    if (value[i].z >= ret)
                    {
                        ret = value[i].z;
                    }
                }
                else
                {
                    if (value[i].z <= ret)
                    {
                        ret = value[i].z;
                    }
                }
            }
        }

        return ret;
    }


    /// <summary>
    /// Returns 80 divided by the largest side of target's combined renderer bounds, using skinned
    /// renderers for isDaeData content and mesh renderers otherwise; sides of 2, 4 and 1 give 20.
    /// </summary>
    private float ReturnScaleSizeBounds(GameObject target)
    {
        if (isDaeData)
        {
            SkinnedMeshRenderer[] renderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();

            Bounds bounds = new Bounds();
            bool haveBounds = false;

            foreach (SkinnedMeshRenderer r in renderers)
            {
                if (!haveBounds)
                {
                    haveBounds = true;
                    bounds = r.bounds;
                }
                else
                {
                    bounds.Encapsulate(r.bounds);
                }
            }

            Vector3 size = bounds.size;
            float target_bigistSideScale = size.x > size.y ? size.x : size.y;
            target_bigistSideScale = size.z > target_bigistSideScale ? size.z : target_bigistSideScale;
            return 80 / target_bigistSideScale;
        }
        else
        {
            MeshRenderer[] renderers = target.GetComponentsInChildren<MeshRenderer>();

            Bounds bounds = new Bounds();
            bool haveBounds = false;

            foreach (MeshRenderer r in renderers)
            {
                if (!haveBounds)
                {
                    haveBounds = true;
                    bounds = r.bounds;
                }
                else
                {
                    bounds.Encapsulate(r.bounds);
                }
            }

            Vector3 size = bounds.size;
            float target_bigistSideScale = size.x > size.y ? size.x : size.y;
            target_bigistSideScale = size.z > target_bigistSideScale ? size.z : target_bigistSideScale;
            return 80 / target_bigistSideScale;
        }
    }

    /// <summary>
    /// Resolves both paths and checks that path starts with baseFolder by ordinal comparison; the
    /// added separator keeps a sibling such as base2 from matching base, and base itself does not
    /// match.
    /// </summary>
    private static bool IsInsideFolder(string baseFolder, string path)
    {
        string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }

    /// <summary>
    /// True only when data is a non-null JSON object that holds key; arrays, scalars and null give
    /// false.
    /// </summary>
    private bool JsonDataContainsKey(JsonData data, string key)
    {
        bool ret = false;

        if (data == null)
        {
            return ret;
        }

        if (!data.IsObject)
        {
            return ret;
        }

        IDictionary tdictionary = data as IDictionary;
        if (tdictionary == null)
        {
            return ret;
        }

        if (tdictionary.Contains(key))
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// 写入本地文件
    /// </summary>
    /// <param name="path">文件路径</param>
    /// <param name="name">文件名字</param>
    /// <param name="info">写入内容</param>
    private void CopyFile(string path, string name, string info)
    {
        // Creates the folder if needed, deletes any existing file and writes the UTF-8 bytes of
        // info.
        string file_path = path + "/" + name;

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        FileInfo t = new FileInfo(file_path);
        if (t.Exists)
        {
            t.Delete();
        }

        FileStream fs = new FileStream(file_path, FileMode.Create);

        byte[] data = Encoding.UTF8.GetBytes(info);

        fs.Write(data, 0, data.Length);
        fs.Flush();
        fs.Close();
    }



    /// <summary>
    /// Chooses the display path: Vuforia shows the model through ShowModleController, and Kudan
    /// uses the container, the shadow objects and the markerless driver.
    /// </summary>
    public enum ModelDataShowType
    {
        Vuforia,
        Kudan,
    }

    /// <summary>
    /// Stops every coroutine on this component, which ends the whole download chain; objects
    /// already created stay in the scene.
    /// </summary>
    public void StopLoadingDweb()
    {
        StopAllCoroutines();
    }
}

/// <summary>
/// Builds the server base paths used by InitData.
/// </summary>
public static class PathHelper
{
    public static string AppHttpPersonUrlPath(string str)
    {
        // A value with a slash and "p" splits at the first slash into order and project parts, so
        // ord/p12 gives a path ending in ord/head/p12; any other value goes straight under head.
        if (str.Contains("/") && str.Contains("p"))
        {
            string orderId = str.Substring(0, str.IndexOf("/"));
            string projid = str.Substring(str.IndexOf("/") + 1);

            return "http://models.example/" + orderId + "/head/" + projid;
         }
        else
        {
            return "http://models.example/head/" + str;
        }
    }

    public static string AppHttpNormalARUrlPath()
    {
        return "http://models.example/AR/";
    }

    public static string AppLocTestBundlePath()
    {
        return "file://F:/Project/AR_Android/AssetBundles_android/Android/";
    }


    /// <summary>
    /// IT 资源路径
    /// </summary>
    public static string AppHttpSelfResPath()
    {
        return "http://res.example/";
    }

    /// <summary>
    /// IT 资源路径
    /// </summary>
    public static string AppHotFixedPath()
    {
        return "http://hotfix.example/";

    }
}
