/*
 * Settings page, with an iPhone X prefab variant, offering cache size, cache clearing, version
 * check and an about page. Each Refresh shows the cache size and toggles an update dot. That dot
 * and the version button both rely on ReturnVersionChect, which compares
 * GloabalDataManager.versionInfo with Application.version. Clearing the cache wipes files, XML
 * settings, Unity's cache and all PlayerPrefs.
 */
using UnityEngine;
using TinyTeam.UI;
using UnityEngine.UI;

namespace GarlaLia
{
    public class SettingPageView : TTUIPage, InitUiInterface
    {
        public SettingPageView() : base(UIType.Normal, UIMode.HideOther, UICollider.Normal)
        {
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/SettingPage_x";
            }
            else
            {
                uiPath = "UIPrefab/SettingPage";
            }
        }
        private Text _cacheSizeTxt;
        private Image _updataPointImg;
        public override void Awake(GameObject go)
        {
            InitUI();
        }
        public override void Refresh()
        {
            gameObject.SetActive(true);
            // The cache size from GetCacheSize is shown with an " M" suffix.
            int size = ToolSingleManager.GetCacheSize();
            _cacheSizeTxt.text = size.ToString() + " M";
            ChectUpdataShowPoint();
        }
        public void InitUI()
        {
            GameObject btn_ClearCache = GetBtnObj("Buttons/Clear");
            GameObject btn_CheckVersion = GetBtnObj("Buttons/Version");
            GameObject btn_Aboutus = GetBtnObj("Buttons/AboutUS");
            _cacheSizeTxt = GetBtnObj("CacheSize").transform.GetComponent<Text>();
            _updataPointImg = GetBtnObj("updateTip").GetComponent<Image>();

            btn_ClearCache.GetComponent<Button>().onClick.AddListener(OnClickClearBtn);
            btn_CheckVersion.GetComponent<Button>().onClick.AddListener(OnClickVersion);
            btn_Aboutus.GetComponent<Button>().onClick.AddListener(OnClickAboutUs);
        }
        public GameObject GetBtnObj(string btn_path)
        {
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }
        /// <summary>
        /// The dot is hidden when the app is up to date and shown otherwise.
        /// </summary>
        void ChectUpdataShowPoint()
        {
            if (ReturnVersionChect())
            {
                _updataPointImg.gameObject.SetActive(false);
            }
            else
            {
                _updataPointImg.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// PlayerPrefs.DeleteAll also removes the saved per-category counts and the "firstloading"
        /// value.
        /// </summary>
        void OnClickClearBtn()
        {
            AppUIManager.Instance.DeleteFileAction();
            ToolSingleManager.DeleteAllFile(Application.persistentDataPath);
            SaveDataSetting.DelectXml();
            Caching.ClearCache();
            PlayerPrefs.DeleteAll();

        }
        void OnClickVersion()
        {

            if (ReturnVersionChect())
            {
                ToolSingleManager.SendMessageToNativeToast("已是最新版本", 20);
            }
            else
            {
                // With version data already held, only the tip is shown. Otherwise it is fetched
                // first, but only while the network is up.
                if (GloabalDataManager.versionInfo != null)
                {
                    TTUIPage.ShowPage<UpVersionTipPage>();
                }

                else
                {
                    if (ToolSingleManager.GetNetWorkState())
                    {
                        GloabalDataManager.versionInfo = new VersionInfo(GloabalDataManager.version_net_url);
                        TTUIPage.ShowPage<UpVersionTipPage>();
                        // The version is stored as an integer with its dots removed, so "1.2.3"
                        // becomes 123.
                        string version_net_new = GloabalDataManager.versionInfo.version.Replace(".", string.Empty);// 更新后 进行修改版本
                        int net_value = int.Parse(version_net_new);
                        PlayerPrefs.SetInt("firstloading", net_value);
                    }
                }
            }
            
        }
        /// <summary>
        /// Returns true when the server version is not newer, so "1.2.9" against "1.2.10" gives
        /// true. The dotless integers are computed only for the log. It dereferences
        /// GloabalDataManager.versionInfo, so that must already be set.
        /// </summary>
        bool ReturnVersionChect()
        {
            string version_value = Application.version.Replace(".", string.Empty);
            int Acturl_version = int.Parse(version_value);
            int net_version = MainProgramController.Instance.ReturnNetVersionIndex();
            Debug.LogFormat("GloabalDataManager.versionInfo.androidUrl {0}", GloabalDataManager.versionInfo != null ? GloabalDataManager.versionInfo.androidUrl : null);
            Debug.LogFormat("int index {0} current index {1}", net_version, Acturl_version);
            if (new System.Version(GloabalDataManager.versionInfo.version) <= new System.Version(Application.version))
            {
                return true;
            }
            return false;
        }

        void OnClickAboutUs()
        {
            TTUIPage.ShowPage<AboutUsView>();
            // The navigation bar is closed along with opening the about page.
            TTUIPage.ClosePage<NavigationView>();
        }
    }
}
