/*
 * Update-available pop-up. The constructor picks the _X prefab for IphoneX devices, and Awake
 * wires two buttons and caches the tip object for the scale-in animation run on each Refresh. Gon
 * starts the download through OnClickUpdataVersion, and Cancel only hides the page.
 */
using DG.Tweening;
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;


namespace GarlaLia
{
    public class UpVersionTipPage : TTUIPage,InitUiInterface
    {
        private GameObject tip_obj;
        
        public UpVersionTipPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal)
        {
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/TipPrefab/Update_Version_Tip_X";
            }
            else
            {
                uiPath = "UIPrefab/TipPrefab/Update_Version_Tip";
            }
        }

        public override void Awake(GameObject go)
        {
            InitUI();
        }

      
        public override void Refresh()
        {
            tip_obj.transform.localScale=Vector3.zero;
            Tween anim_show=tip_obj.transform.DOScale(new Vector3(1,1,1),0.45f);
            anim_show.SetEase(Ease.OutCubic);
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
            GameObject gon = GetBtnObj("tip/Gon");
            GameObject cancel = GetBtnObj("tip/Cancel");
            tip_obj = GetBtnObj("tip");
            gon.GetComponent<Button>().onClick.AddListener(delegate {
                OnClickUpdataVersion();
             });
            cancel.GetComponent<Button>().onClick.AddListener(delegate {
                Hide();
            });
        }

        /// <summary>
        /// Shows a native toast, starts the APK download from
        /// GloabalDataManager.versionInfo.androidUrl, then hides the page. versionInfo must already
        /// be loaded when Gon is pressed, or reading androidUrl fails.
        /// </summary>
        private void OnClickUpdataVersion()
        {
            ToolSingleManager.SendMessageToNativeToast("正在下载...请在任务管理栏查看进度", 25);
            ToolSingleManager.UpdateApk(GloabalDataManager.versionInfo.androidUrl);
            Hide();
        }
    }
}
