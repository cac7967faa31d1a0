/*
 * Shows the About Us page, with its prefab chosen by device model; its only control is a back
 * button that hides it and shows the settings and navigation pages.
 */
using UnityEngine;
using TinyTeam.UI;
using UnityEngine.UI;

namespace GarlaLia{
public class AboutUsView : TTUIPage ,InitUiInterface{


        public AboutUsView() : base(UIType.Normal, UIMode.HideOther, UICollider.None)
        {



            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX){
                uiPath = "UIPrefab/AboutUsPage_X";
            }else{

                uiPath = "UIPrefab/AboutUsPage";
            }
        }

        public override void Awake(GameObject go)
        {
            InitUI();
        }

        #region  ———— 界面控制区 ————



        #endregion

        #region ————  按钮视图区 ————
        public void InitUI()
        {
            // The prefab must contain a child named Back_btn; otherwise transform.Find returns
            // null and this line throws.
            GameObject back_btn = GetBtnObj("Back_btn");
            back_btn.GetComponent<Button>().onClick.AddListener(OnClickBackBtn);

        }

        public GameObject GetBtnObj(string btn_path){

            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }
        #endregion



        #region ———— 常用接口触发 ————    



        private void OnClickBackBtn(){

            Hide();
            ShowPage<SettingPageView>();
            ShowPage<NavigationView>();
        }
        #endregion
    }

}
