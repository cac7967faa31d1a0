/*
 * Resource-error pop-up with two buttons, Gon and Cancel, both of which only hide it. The
 * constructor picks the _X prefab for IphoneX devices. Awake wires the buttons and caches the tip
 * object, which each Refresh scales from zero to full size over 0.45 s with an OutCubic ease.
 */
using DG.Tweening;
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;


namespace GarlaLia
{
    public class ResErrorTipPage : TTUIPage,InitUiInterface
    {
        private GameObject tip_obj;
        
        public ResErrorTipPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal)
        {
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/TipPrefab/Res_Error_Tip_X";
            }
            else
            {
                uiPath = "UIPrefab/TipPrefab/Res_Error_Tip";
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
            // tip_obj has to be cached here, because Refresh scales it and would hit a null
            // reference if InitUI had not run first.
            tip_obj = GetBtnObj("tip");
            gon.GetComponent<Button>().onClick.AddListener(delegate {
                Hide();
             });
            cancel.GetComponent<Button>().onClick.AddListener(delegate {
                Hide();
            });
        }
        
        
    }
}
