/*
 * Fixed top bar, with an iPhone X prefab variant, showing network icons, time and battery. InitUI
 * hands its six parts to AppUIManager, which updates them. Refresh starts AppUIManager's device
 * monitoring and Hide stops it, so the monitoring runs only while the bar is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using GarlaLia;

namespace GarlaLia {
    public class NavigationTopView : TinyTeam.UI.TTUIPage, InitUiInterface {
        public NavigationTopView()
            : base(TinyTeam.UI.UIType.Fixed, TinyTeam.UI.UIMode.DoNothing, TinyTeam.UI.UICollider.Normal) {
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX) {
                uiPath = "UIPrefab/NavigationTop_X";
            } else {
                uiPath = "UIPrefab/NavigationTop";
            }
        }

        public override void Awake(UnityEngine.GameObject go) {
            InitUI();
        }

        /*显示当前界面*/
        public override void Refresh() {
            AppUIManager.Instance.StartMonitorDev();
        }

        public override void Hide() {
            // Hide may run when no prefab has been built, so monitoring is stopped only for a
            // built bar.
            if (gameObject != null) {
                AppUIManager.Instance.StopMonitorDev();
                gameObject.SetActive(false);
            }
        }

        public GameObject GetBtnObj(string btn_path) {
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }

        public void InitUI() {
            GameObject Net_Img = GetBtnObj("SigNet_Img");
            GameObject Wifi_Img = GetBtnObj("SigWifi_Img");
            GameObject Err_Img = GetBtnObj("SigErr_Img");
            Text Time_Txt = GetBtnObj("TimeText").GetComponent<Text>();
            Text Ele_Txt = GetBtnObj("Electric_Img/ElectricText").GetComponent<Text>();
            Image Ele_Img = GetBtnObj("Electric_Img/ElectricBar").GetComponent<Image>();

            // Order of arguments: network, wifi and error icons, then time text, battery text and
            // battery fill.
            AppUIManager.Instance.InitDevicedInfo(Net_Img, Wifi_Img, Err_Img, Time_Txt, Ele_Txt, Ele_Img);
        }
    }
}
