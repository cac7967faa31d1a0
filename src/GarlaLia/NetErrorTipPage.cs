/*
 * Pop-up network error tip, with an iPhone X prefab variant. Each Refresh grows the tip from
 * nothing. The confirm button hides it and asks the native side to open network settings, while
 * cancel only hides it.
 */
using UnityEngine;

using TinyTeam.UI;
using GarlaLia;
using UnityEngine.UI;
using DG.Tweening;

namespace GarlaLia
{
    public class NetErrorTipPage : TTUIPage, InitUiInterface
    {

        public NetErrorTipPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal)
        {
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/TipPrefab/Net_Error_Tip_X";
            }
            else
            {
                uiPath = "UIPrefab/TipPrefab/Net_Error_Tip";
            }
        }
        public override void Awake(GameObject go)
        {
            InitUI();
        }
        GameObject tip_obj;
        public override void Refresh()
        {

            // Starts at scale zero so that every showing plays the growth again over 0.45 seconds
            // with an OutCubic ease.
            tip_obj.transform.localScale = Vector3.zero;
            Tween t = tip_obj.transform.DOScale(new Vector3(1, 1, 1), 0.45f);
            t.SetEase(Ease.OutCubic);
        }
        public GameObject GetBtnObj(string btn_path)
        {
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }

        public void InitUI()
        {
            GameObject btn_gon = GetBtnObj("tip/Gon");
            GameObject btn_cal = GetBtnObj("tip/Cancel");
            tip_obj = GetBtnObj("tip");
            // The page hides before the native call, so it is already closed when the settings
            // screen opens.
            btn_gon.GetComponent<Button>().onClick.AddListener(() =>
            {
                Hide();
                ToolSingleManager.SendActionToNativeNetSet();
            });
            btn_cal.GetComponent<Button>().onClick.AddListener(() =>
            {
                Hide();
            });
        }
    }
}
