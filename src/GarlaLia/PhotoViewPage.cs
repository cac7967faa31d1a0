/*
 * Pop-up that shows a screenshot and, on Share, saves it as a JPEG and passes the path to the
 * share manager. Each Refresh clears the previous bytes, then captures in one of two ways chosen
 * by GloabalDataManager._arUIType. The VuforiaUI branch renders ScreenShotCamera and keeps its
 * JPEG bytes. The other branch goes through AppUIManager.CutScreen and leaves imagebytes null.
 * SaveImgToGallery later writes imagebytes when present and AppUIManager's bytes otherwise.
 * InitUI, run from Awake, must cache the frame and the image before Refresh uses them.
 */
using System;
using System.IO;
using DG.Tweening;
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;


namespace GarlaLia
{
    public class PhotoViewPage : TTUIPage,InitUiInterface
    {
        private byte[] imagebytes;
        private RectTransform image_rt;
        private RawImage imageShow;
        private GameObject tip_obj;
        /// <summary>
        /// Picks the _X prefab path when ToolSingleManager reports an IphoneX device and the
        /// default frame prefab otherwise.
        /// </summary>
        public PhotoViewPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal)
        {
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/TipPrefab/PhotoFrameView_X";
            }
            else
            {
                uiPath = "UIPrefab/TipPrefab/PhotoFrameView";
            }
        }

        public override void Awake(GameObject go)
        {
            InitUI();
        }
        public override void Refresh()
        {
            // The old buffer is zeroed and then dropped, so a null imagebytes tells
            // SaveImgToGallery that this capture came from CutScreen.
            if (imagebytes != null)
            {
                Array.Clear(imagebytes,0,imagebytes.Length);
            }
            imagebytes = null;
            if (GloabalDataManager._arUIType == ARUIType.VuforiaUI)
            {
                Debug.LogFormat("vuforia img");
                GetVuforiaCapture();
            }
            else
            {
                Debug.LogFormat("kudan img");
                GetKudanCapture();
            }
        }

        /// <summary>
        /// 通过遍历树状结构获得子控件
        /// </summary>
        /// <param name="btn_path"></param>
        /// <returns></returns>
        public GameObject GetBtnObj(string btn_path)
        {
            var btn = transform.Find(btn_path).gameObject;
            return btn;
        }

        public void InitUI()
        {
            GameObject share = GetBtnObj("Frame/Share");
            GameObject canceL = GetBtnObj("Frame/CancelShare");
            tip_obj = GetBtnObj("Frame");
            share.GetComponent<Button>().onClick.AddListener(onclickShare);
            canceL.GetComponent<Button>().onClick.AddListener(onclickCancel);
            image_rt=GetBtnObj("Frame/RawImage").GetComponent<RectTransform>();
            imageShow=GetBtnObj("Frame/RawImage").GetComponent<RawImage>();
        }

        /// <summary>
        /// Saving runs before Hide, while imagebytes still holds this capture.
        /// </summary>
        private void onclickShare()
        {
            SaveImgToGallery();
            Hide();
        }

        private void onclickCancel()
        {
            Hide();
        }

        

        private void GetVuforiaCapture()
        {
            int screenWidth = Screen.width;
            int screenHeight = Screen.height;

            // Renders only ScreenShotCamera's view at full screen size into a temporary target.
            // ReadPixels then copies the active RenderTexture into a CPU-readable RGB24 texture.
            RenderTexture renderTexture = new RenderTexture(screenWidth, screenHeight,3);
            VuforiaController.Instance.ScreenShotCamera.targetTexture = renderTexture;
            VuforiaController.Instance.ScreenShotCamera.Render();
            
            
            RenderTexture.active = renderTexture;
			Texture2D result = new Texture2D (screenWidth, screenHeight,TextureFormat.RGB24,false);
            result.ReadPixels (new Rect (0, 0, screenWidth, screenHeight), 0, 0);
			result.Apply ();
				
			// The camera and RenderTexture.active are cleared before the target is destroyed, so
			// neither keeps pointing at a destroyed texture.
			VuforiaController.Instance.ScreenShotCamera.targetTexture = null;
			RenderTexture.active = null;
			UnityEngine.Object.DestroyImmediate(renderTexture);
            // The JPEG bytes are taken before Compress, so the saved file comes from the
            // uncompressed pixels. The compressed texture is used only for display.
            imagebytes=result.EncodeToJPG();
			result.Compress(false);
         
            imageShow.texture = result;
            tip_obj.transform.localScale=Vector3.zero;
            Tween anim_show=tip_obj.transform.DOScale(new Vector3(1,1,1),0.45f);
            anim_show.SetEase(Ease.OutCubic);
           anim_show.OnComplete(
                delegate {

                }
                );
         
            ShowUiAnimation();

        }

        /// <summary>
        /// Scales the frame from zero to full size over 0.45 seconds with an OutCubic ease.
        /// </summary>
        void ShowUiAnimation()
        {
            tip_obj.transform.localScale=Vector3.zero;
            Tween anim_show=tip_obj.transform.DOScale(new Vector3(1,1,1),0.45f);
            anim_show.SetEase(Ease.OutCubic);
            anim_show.OnComplete(
                delegate {
                    
                }
            );
         
        }


        private void GetKudanCapture()
        {
            // The first callback collapses the frame and closes the ARUIPageView, SettingPageView
            // and AboutUsView pages. The second shows AppUIManager's cut image, replays the
            // scale-in and reopens ARUIPageView.
            AppUIManager.Instance.CutScreen(delegate {
                tip_obj.transform.localScale=Vector3.zero;
                TTUIPage.ClosePage<ARUIPageView>();
                TTUIPage.ClosePage<SettingPageView>();
                TTUIPage.ClosePage<AboutUsView>();
            },delegate {
                imageShow.texture = AppUIManager.Instance.GetCutImg();
                ShowUiAnimation();
                TTUIPage.ShowPage<ARUIPageView>();
                
            });
        }


        private void SaveImgToGallery()
        {
            // Time parts are joined with dashes instead of colons, which keeps the name valid as a
            // file name.
            string date = System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            string name = "MelroliaCode_" + date + ".jpg";
            Debug.LogFormat("save date {0}", date);

            // Climbs four folders above persistentDataPath to reach DCIM/MELNOVEX. CreateDirectory
            // makes any missing folders and does nothing when they exist.
            string fileSavePath = Application.persistentDataPath + "/../../../../DCIM/MELNOVEX/" + name;
            string dirName = Path.GetDirectoryName(fileSavePath);
            Directory.CreateDirectory(dirName);
            // A null imagebytes means the capture came through CutScreen, so the bytes come from
            // AppUIManager instead.
            if (imagebytes!=null)
            {
                File.WriteAllBytes(fileSavePath, imagebytes);
            }
            else
            {
                File.WriteAllBytes(fileSavePath, AppUIManager.Instance.GetImgBytes());
            }

            // Sharing gets the path only after the file has been written.
            ShareSdkHandleManager.ShareScreenShot(fileSavePath);

            
            // Calls the static scanMedia on this Android class with the saved path.
            // AndroidJavaClass works only on Android, so other platforms skip the scan.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass mainActivity = new AndroidJavaClass("com.ryanwebb.androidscreenshot.MainActivity");
                mainActivity.CallStatic<bool>("scanMedia",fileSavePath);
                mainActivity.Dispose();
            }
        }
    }
}
