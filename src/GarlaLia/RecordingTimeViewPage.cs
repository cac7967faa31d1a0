/*
 * Pop-up that shows recording time. Refresh hands its Text to AppUIManager.StartRecording, and
 * Hide stops recording before deactivating the page. InitUI, called from Awake, must find the Text
 * before Refresh runs.
 */
using TinyTeam.UI;
using UnityEngine;
using UnityEngine.UI;


namespace GarlaLia
{
    public class RecordingTimeViewPage : TTUIPage,InitUiInterface
    {
        private Text _timeTxt;
        public RecordingTimeViewPage() : base(UIType.PopUp, UIMode.DoNothing, UICollider.None)
        {
            uiPath = "UIPrefab/TipPrefab/RecordingTimeView";
        }
        public override void Awake(GameObject go)
        {
            InitUI();
        }
        public void InitUI()
        {
            _timeTxt = GetBtnObj("Text").transform.GetComponent<Text>();
        }
        public GameObject GetBtnObj(string btn_path)
        {
            var btn = transform.Find(btn_path).gameObject;
            return btn;
        }

        public override void Refresh()
        {
            AppUIManager.Instance.StartRecording(_timeTxt);
        }

        /// <summary>
        /// When gameObject is null everything is skipped, so StopRecording runs only for a page
        /// that has been created.
        /// </summary>
        public override void Hide()
        {
            if (gameObject!=null)
            {
                AppUIManager.Instance.StopRecording();
                gameObject.SetActive(false);
            }
        }
    }
}
