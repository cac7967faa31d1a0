/*
 * Pop-up tip page, with a separate prefab for iPhone X, that shows how far a file deletion has
 * progressed through a fill image and a percent label. When the page is built, InitUI finds both
 * parts and hands them to AppUIManager. Hide clears them, so the next time the tip opens it starts
 * empty.
 */
using UnityEngine;

using TinyTeam.UI;
using GarlaLia;
using UnityEngine.UI;

namespace GarlaLia
{
    public class DeleteFileTipPage : TTUIPage, InitUiInterface
    {

        public DeleteFileTipPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal)
        {
             if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/TipPrefab/Del_Res_Tip_X";
            }
            else
            {
                 uiPath = "UIPrefab/TipPrefab/Del_Res_Tip";
            }
           
        }

        private Text _percentTxt;
        private Image _fileImg;
        public override void Awake(GameObject go)
        {
            InitUI();
        }
        public override void Hide()
        {
            // Resets the fill and the label before deactivating, so a reopened tip does not show
            // the last run's progress.
            _fileImg.fillAmount = 0;
            _percentTxt.text = string.Empty;
            gameObject.SetActive(false);
        }
        public void InitUI()
        {
            _fileImg = GetBtnObj("CC/fill").transform.GetComponent<Image>();
            _percentTxt = GetBtnObj("percent").transform.GetComponent<Text>();
            // AppUIManager keeps these two references and updates them from then on.
            AppUIManager.Instance.RegistDelComponent(_percentTxt, _fileImg);
        }
        public GameObject GetBtnObj(string btn_path)
        {
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }
    }
}
