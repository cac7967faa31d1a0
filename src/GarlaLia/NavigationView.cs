/*
 * Fixed bottom bar with AR, home and settings buttons. One of them is highlighted through
 * BtnInfoSeter, and cur_Btn and bef_Btn track the current and previous choice. Choosing AR opens
 * the AR page, closes this bar and the top bar, and sets GloabalDataManager.isOnclickAR. The next
 * Refresh reads that flag to return the highlight to the home button. The other two buttons clear
 * the flag.
 */
using UnityEngine;

using TinyTeam.UI;
using UnityEngine.UI;
using GarlaLia;

namespace GarlaLia
{
	public class NavigationView :  TTUIPage ,InitUiInterface
	{
		public NavigationView () : base (UIType.Fixed, UIMode.DoNothing, UICollider.Normal)
		{
             if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/Navigation_X";
            }
            else
            {
                uiPath = "UIPrefab/Navigation";
            }
        }

        GameObject ar_btn,navigation_btn,set_btn;
		public override void Awake (GameObject go)
		{
			InitUI ();
		}
        /*显示当前界面*/
		public override void Refresh ()
		{
            
            // bef_Btn is set by OnClickAR's SetBtnState, so it is not null here. It is cleared
            // afterwards, so only a new click sets it again.
            if(GloabalDataManager.isOnclickAR && gameObject != null)
            {
                bef_Btn.SetBtnColorState(0);
                cur_Btn.SetBtnColorState(0);
                cur_Btn = navigation_btn.GetComponent<BtnInfoSeter>();
                cur_Btn.SetBtnColorState(1);
                bef_Btn = null;
            }
            
		}

		public void InitUI()
        {	
            ar_btn = GetBtnObj("NavigationBar/AR_BTN");
            navigation_btn = GetBtnObj("NavigationBar/Nav_BTN");
            set_btn = GetBtnObj("NavigationBar/Set_BTN");


            // The home button starts selected, so SetBtnState always has a current button to dim.
            cur_Btn = navigation_btn.GetComponent<BtnInfoSeter>();
            cur_Btn.SetBtnColorState(1);

			ar_btn.GetComponent<Button> ().onClick.AddListener (OnClickAR);
			navigation_btn.GetComponent<Button> ().onClick.AddListener (OnClickNavigation);
			set_btn.GetComponent<Button> ().onClick.AddListener (OnClickSetting);
		}

		BtnInfoSeter bef_Btn;
		BtnInfoSeter cur_Btn;

		void OnClickAR()
		{
            SetBtnState(ar_btn);
            TTUIPage.ShowPage<ARUIPageView>();
            // The flag is set after both bars are closed. The next Refresh of this bar reads it.
            TTUIPage.ClosePage<NavigationView>();
            TTUIPage.ClosePage<NavigationTopView>();
            GloabalDataManager.isOnclickAR = true;
		}

		void OnClickNavigation()
		{
             SetBtnState(navigation_btn);
            TTUIPage.ShowPage<HomeView>();
            GloabalDataManager.isOnclickAR = false;

		}

		void OnClickSetting()
		{
              SetBtnState(set_btn);
            TTUIPage.ShowPage<SettingPageView>();
            GloabalDataManager.isOnclickAR = false;
        }

        /// <summary>
        /// Dims the current button, then selects the new one. Picking the same button dims and then
        /// reselects it, leaving it selected.
        /// </summary>
        void SetBtnState(GameObject btn_obj)
        {
             bef_Btn = cur_Btn;
             bef_Btn.SetBtnColorState(0);
            cur_Btn = btn_obj.GetComponent<BtnInfoSeter>();
            cur_Btn.SetBtnColorState(1);
        }

        public GameObject GetBtnObj(string btn_path)
        {
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }

    }    
}
