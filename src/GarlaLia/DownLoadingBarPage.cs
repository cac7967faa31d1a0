/*
 * Pop-up bar showing download progress as text. A static Instance exposes the last built page to
 * other code. SetProgressBarValue rounds each reported fraction and drops implausible jumps
 * through FilterNoiseData. before_percent is shared between calls and is reset by Hide.
 */
using UnityEngine;

using TinyTeam.UI;
using GarlaLia;
using UnityEngine.UI;

namespace GarlaLia
{
    public class DownLoadingBarPage : TTUIPage, InitUiInterface
    {

        public DownLoadingBarPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.Normal)
        {

            uiPath = "UIPrefab/TipPrefab/DownLoadingUIPage";
        }
        private static DownLoadingBarPage instance;
        /// <summary>
        /// Stays null until Awake has run for a built page.
        /// </summary>
        public static DownLoadingBarPage Instance
        {
            get
            {
                return instance;
            }
        }

        public override void Awake(GameObject go)
        {
            instance = this;
            InitUI();
            
        }


        public override void Refresh()
        {
            percent_txt.text = "正在下载...0%";
            slieder = 0;
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
            before_percent = 0;
            percent_txt.text = "正在获取资源";
        }

        double before_percent = 0;
        double after_percent = 0;

        float slieder = 0;
        Text percent_txt;

        /// <summary>
        /// Returns 0 when the value is dropped as noise and 1 when shown. For example, 0.456 is
        /// rounded to 0.46 and shown as 46%. The unpacking text appears only when the raw percent
        /// equals exactly 1.
        /// </summary>
        public int SetProgressBarValue(float percent, string resInfo)
        {
            double cur_percent = System.Math.Round(percent, 2);
            if (FilterNoiseData(cur_percent))   // 过滤噪音数据
            {
                return 0;
            }
            slieder = percent;
            if (slieder == 1)
            {
                percent_txt.text = "正在解压...";
            }
            else
            {
                percent_txt.text = "正在下载" + resInfo + "..." + (cur_percent * 100).ToString("G15") + "%";

            }
            return 1;
        }

        /// <summary>
        /// Flags a change from the last accepted value that lies strictly between 0.49 and 0.6. For
        /// example, going from 0.10 to 0.65 is a change of 0.55, so it is rejected and 0.10 stays
        /// the reference. Any other change is accepted and becomes the new reference.
        /// </summary>
        private bool FilterNoiseData(double cur_pe)
        {
           
            after_percent = cur_pe;
               //过滤噪声数据
            if (Mathf.Abs((float)before_percent - (float)after_percent) > 0.49f && Mathf.Abs((float)before_percent - (float)after_percent) < 0.6f)
            {
                return true;
            }
            before_percent = after_percent;    
            return false;
        }


        public void InitUI()
        {
            percent_txt = GetBtnObj("percent").GetComponent<Text>();
        }

        public GameObject GetBtnObj(string btn_path)
        {
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }
    }
}
