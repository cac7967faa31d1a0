/*
 * Drives the home list. Six category buttons pick a ValroviaModelType. OnResetData then asks the
 * server for page 0 of that category to learn its item count, sizes the infinite scroll view from
 * it, and fetches one page into a per-category DwebDataContain. The shared state lives in
 * GloabalDataManager: current category, per-category counts, cached pages and saved scrollbar
 * values. Because of this, returning to a category restores its scroll place and skips pages
 * already held. The scroll view and scrollbar must be found before InitUI, because InitUI ends
 * with a data load that uses them.
 */
using UnityEngine;
using TinyTeam.UI;
using LitJson;
using System.IO;
using System;
using UnityEngine.UI; 
using OneP.InfinityScrollView;

namespace GarlaLia
{
    public class HomeView : TTUIPage,InitUiInterface
    {
        public InfinityScrollView _scrollView;

        public Scrollbar _scrollbar;
        /// <summary>
        /// Added in InitUI before the first OnResetData, which needs it for every request.
        /// </summary>
        private WebClienter _webClienterCS;

        private BtnInfoSeter bef_Btn;
        private BtnInfoSeter cur_Btn;
        private RefreshViewer _refreshView;
        private ValroviaModelType _modelDataType = ValroviaModelType.Cultural_Relic;
        private static HomeView _instance;

        public static HomeView Instance
        {
            get
            {
                return _instance;
            }
        }

        private int _curWebPageIndex;
        public HomeView () : base (UIType.Normal, UIMode.HideOther, UICollider.None)
        {
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX)
            {
                uiPath = "UIPrefab/HomePage_X";
            }
            else
            {
                uiPath = "UIPrefab/HomePage";
            }
            
        }
        /// <summary>
        /// True until the first LoadWebJsonData, so the first load records no scroll position,
        /// since no category was shown before it.
        /// </summary>
        private bool once = true;

        public override void Awake (GameObject go)
        {
            _instance = this;
            _scrollView = gameObject.transform.Find("ListView/Infinity ScrollView").GetComponent<InfinityScrollView>();
            _scrollbar = gameObject.transform.Find("ListView/Infinity ScrollView/Scrollbar").GetComponent<Scrollbar>();
            _refreshView = gameObject.transform.Find("ListView/Infinity ScrollView/BackGround/RefreshObject").GetComponent<RefreshViewer>();
            InitUI();
            // Creates the thumbnail folders under persistentDataPath after the first load has
            // started.
            CreateDirectory();
        }

        /// <summary>
        /// Prefix of every request. Callers append the category number and "&amp;num=" with a page,
        /// so Buildings page 2 gives content=3&amp;num=2.
        /// </summary>
        private string baseHttp = "http://www.models.example/Model/classifyForAr?content=";
        

        public void InitUI()
        {
            GameObject btn_CulturalRelic = GetBtnObj("ListView/Buttones/Cultural");
            GameObject btn_Games = GetBtnObj("ListView/Buttones/Game");
            GameObject btn_Buildings = GetBtnObj("ListView/Buttones/Build");
            GameObject btn_Portrait = GetBtnObj("ListView/Buttones/Portait");
            GameObject btn_Furniture = GetBtnObj("ListView/Buttones/Furniture");
            GameObject btn_Other = GetBtnObj("ListView/Buttones/Other");


            // The cultural button starts selected, so cur_Btn is never null when a click handler
            // copies it into bef_Btn.
            cur_Btn = btn_CulturalRelic.GetComponent<BtnInfoSeter>();
            cur_Btn.SetBtnColorState(1);

            SetOnclickEvent(btn_CulturalRelic);
            SetOnclickEvent(btn_Games);
            SetOnclickEvent(btn_Buildings);
            SetOnclickEvent(btn_Portrait);
            SetOnclickEvent(btn_Furniture);
            SetOnclickEvent(btn_Other);
           _webClienterCS = gameObject.AddComponent<WebClienter>();
            OnResetData();
        }
        public GameObject GetBtnObj(string btn_path)
        {
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }

        public void SetOnclickEvent(GameObject btnObj)
        {
            // The lambda captures btnObj, so each button's handler knows which button it belongs
            // to.
            btnObj.GetComponent<Button>().onClick.AddListener(() =>
            {  
                bef_Btn = cur_Btn;
                cur_Btn = btnObj.GetComponent<BtnInfoSeter>();
                bef_Btn.SetBtnColorState(0);
                cur_Btn.SetBtnColorState(1);
                // Buttons are compared by name. Tapping the already selected button only repaints
                // it and does not reload data.
                if(cur_Btn.gameObject.name != bef_Btn.gameObject.name)
                {
                     if(btnObj.name == "Cultural")
                    {
                         _modelDataType =  ValroviaModelType.Cultural_Relic;
                    }
                    if(btnObj.name == "Game")
                    { 
                         _modelDataType =  ValroviaModelType.Game;
                    }
                      if(btnObj.name == "Build")
                    { 
                         _modelDataType =  ValroviaModelType.Buildings;
                    }
                    if(btnObj.name == "Portait")
                    { 
                         _modelDataType =  ValroviaModelType.Portrait;
                    }
                    if(btnObj.name == "Furniture")
                    { 
                         _modelDataType =  ValroviaModelType.Furniture;
                    }
                    if(btnObj.name == "Other")
                    { 
                         _modelDataType =  ValroviaModelType.Other;
                    }
                    

                    OnResetData();
                }
            });
        }

        /// <summary>
        /// The native toast is sent before any request, so it appears even when the load fails.
        /// </summary>
        public void OnResetData()
        {
            ToolSingleManager.SendMessageToNativeToast("正在加载...", 5);

            if(LoadWebJsonData() == 0)
            {
                // With no server answer or an empty model list, the scroll view is set to zero
                // items and no page is requested.
                _scrollView.Setup(0);
                _scrollView.InternalReload();
                return;
            }
            ReloadScrollView();
            
            // After returning from a loaded scene, a page is requested only if the restored
            // scrollbar value is exactly 1. Otherwise a page is always requested.
            if(GloabalDataManager.isLoadScene)
            {
                if(_scrollbar.value == 1)
                ReceiveDataLoading(0);
            }
            else
            {
                ReceiveDataLoading(0);
            }

           
        }

        /// <summary>
        /// Maps categories to the server's numbers 1 to 6. Any other value yields 0.
        /// </summary>
        private int getModelTypeIndex(ValroviaModelType valroviaModelType)
        {
            if(valroviaModelType == ValroviaModelType.Cultural_Relic)
            {
                return 1;
            }

            if(valroviaModelType == ValroviaModelType.Game)
            {
                return  2;
            }

            if(valroviaModelType == ValroviaModelType.Buildings)
            {
                return 3;
            }

            if(valroviaModelType == ValroviaModelType.Portrait)
            {
                return 4;
            }

            if(valroviaModelType == ValroviaModelType.Furniture)
            {
                return 5;
            }

             if(valroviaModelType == ValroviaModelType.Other)
            {
                return 6;
            }
            return  0;
        }

        /// <summary>
        /// Returns 0 when the server does not answer or lists no models, 1 after storing the
        /// category count in memory and in PlayerPrefs.
        /// </summary>
        private int LoadWebJsonData() {
            if(once )
            {
                once = false;
            }
            else if (!GloabalDataManager.isLoadScene)
            {
                // Runs before the global category is overwritten, so the position saved is the one
                // for the category being left.
                RecordScrollViewValue(GloabalDataManager.valroviaModelType);
            }
            // The global category must be updated before any reader of
            // GloabalDataManager.valroviaModelType runs.
            GloabalDataManager.valroviaModelType = _modelDataType;
            string url = baseHttp + getModelTypeIndex(_modelDataType).ToString() + "&num="+ 0;
            // An empty string from WebHtmlValue is treated as no answer from the server.
            string url_web_json_value = _webClienterCS.WebHtmlValue(url,_modelDataType);
            if(url_web_json_value == string.Empty)
            {
                Debug.LogFormat("服务器未响应");
                TTUIPage.ShowPage<SerErrorTipPage>();
                return 0;
            }
            JsonReader reader = new JsonReader(url_web_json_value);
            JsonData jsData = JsonMapper.ToObject(reader);
               //数据到底
            if(jsData["model"] != null && jsData["model"].Count <= 0)
            {
                Debug.LogFormat("数据到底了");
                return 0;
            }
            JsonData CountData = jsData["count"];
            // int.Parse throws if the count is not plain digits.
            int Count = int.Parse(CountData.ToString());
            if(GloabalDataManager.dagwWebCount.ContainsKey(_modelDataType.ToString()))
            {
                GloabalDataManager.dagwWebCount[_modelDataType.ToString()] = Count;
            }
            else
            {
               GloabalDataManager.dagwWebCount.Add(_modelDataType.ToString(),Count);
            }
            
            // UpdataDateSuccess later compares fresh counts against this saved value.
            PlayerPrefs.SetInt(_modelDataType.ToString(),Count);
            return 1;
        }

        /// <summary>
        /// Loads the page that lies pageIndex steps before the current last page. For example, a
        /// current index of 3 and a pageIndex of 1 load page 2.
        /// </summary>
        public void ReceiveDataLoading(int pageIndex)
        {
           
            _curWebPageIndex = GetCurWebPageIndex() - pageIndex;
            LoadingWebData(_curWebPageIndex);
            
        }

        /// <summary>
        /// Returns null when no page has been stored yet for the current global category.
        /// </summary>
        public DwebDataContain GetWebDataContain
        {
            get
            {
                if(GloabalDataManager.WebDataMarkerDic.ContainsKey(GloabalDataManager.valroviaModelType))
                {
                    return GloabalDataManager.WebDataMarkerDic[GloabalDataManager.valroviaModelType];
                }
                    return null;
            }
        }
        /// <summary>
        /// Overwrites any earlier saved value for the same type.
        /// </summary>
        public void RecordScrollViewValue(ValroviaModelType type)
        {
            if(GloabalDataManager._scrollViewValue.ContainsKey(type))
            {
                GloabalDataManager._scrollViewValue[type] = _scrollbar.value;
            }
            else
            {
               GloabalDataManager._scrollViewValue.Add(type,_scrollbar.value);
            }
        }

        private int LoadingWebData(int webPage)
        {   
            // A page already held for the category is not fetched again. This returns 1, the same
            // as an unanswered request, while a newly stored page returns 2.
            if(GloabalDataManager.WebDataMarkerDic.ContainsKey(_modelDataType) && 
            GloabalDataManager.WebDataMarkerDic[_modelDataType].dic_pageData.ContainsKey(webPage))
            {
                Debug.LogFormat("{0}   已经加载过了",webPage);
                return 1;
            }
            string url = baseHttp + getModelTypeIndex(_modelDataType).ToString() + "&num="+ webPage.ToString();
            string url_web_json_value = _webClienterCS.WebHtmlValue(url,_modelDataType);
            if(url_web_json_value == string.Empty)
            { 
                Debug.LogFormat("服务器未响应");
                TTUIPage.ShowPage<SerErrorTipPage>();
                return 1;
            }

            FourDwebItem webItem = new FourDwebItem(url_web_json_value , () =>
                {
                    return;
                },true);

            // A category's first stored page creates its container and registers it. Later pages
            // go into the existing container under their page number.
            if(GloabalDataManager.WebDataMarkerDic.ContainsKey(_modelDataType))
            {
                GloabalDataManager.WebDataMarkerDic[_modelDataType].ReadNetData(webItem, () =>
                {
                    return;
                },webPage);
            }
            else
            {
                DwebDataContain GetDataFromWebTask_listData = new DwebDataContain();
                GetDataFromWebTask_listData.ReadNetData(webItem, () =>
                {
                    return;
                },webPage);
                GloabalDataManager.WebDataMarkerDic.Add(_modelDataType,GetDataFromWebTask_listData);
            }
            return 2;
        }


        /// <summary>
        /// Requests page 1 and returns true only when the count has grown and is a multiple of 12.
        /// For example, a stored 12 and a new 24 give true and save 24, while a new 20 gives false
        /// and saves nothing. With no stored value, the count is saved and false is returned.
        /// </summary>
        public bool UpdataDateSuccess()
        {
            string url = baseHttp + getModelTypeIndex(_modelDataType).ToString() + "&num="+ 1;
            string url_web_json_value = _webClienterCS.WebHtmlValue(url,_modelDataType);
            if(url_web_json_value == string.Empty)
            {
                return false;
            }
            JsonReader reader = new JsonReader(url_web_json_value);
            JsonData jsData = JsonMapper.ToObject(reader);
            JsonData CountData = jsData["count"];
            int Count = int.Parse(CountData.ToString());
            if(PlayerPrefs.HasKey(_modelDataType.ToString()))
            {
                int before_count = PlayerPrefs.GetInt(_modelDataType.ToString());
                if( Count > before_count && Count % 12 == 0)
                {
                    PlayerPrefs.SetInt(_modelDataType.ToString(),Count);
                    return true;
                }
            }
            else
            {
                PlayerPrefs.SetInt(_modelDataType.ToString(),Count);
                return false;
            }
            return false;
        }

        private void ReloadScrollView()
        {
            // Six items per page. A current page index of 2 gives 18 items.
            _scrollView.totalNumberItem = (GetCurWebPageIndex() + 1) * 6;
            _scrollView.Setup(_scrollView.totalNumberItem);
            if( _scrollView.totalNumberItem / 2 > 0 )
            {
                _scrollView.InternalReload();
            }
            // Zeroed first so that SetScrollViewPostion starts from a known value.
            _scrollbar.value = 0;
            SetScrollViewPostion();
        }

        /// <summary>
        /// Restores the saved scrollbar value for the current category. A saved 0 is set to 1 and
        /// then back to 0. A category with no saved value is placed at 1.
        /// </summary>
        void SetScrollViewPostion()
        {
            if(GloabalDataManager._scrollViewValue.ContainsKey(GloabalDataManager.valroviaModelType))
            {
                _scrollbar.value = GloabalDataManager._scrollViewValue[GloabalDataManager.valroviaModelType];

                //强制刷新滚动列表中心
                 if(_scrollbar.value == 0)
                 {
                     _scrollbar.value = 1;
                     _scrollbar.value = 0;
                 }
                
            }  
           
            else
            {
                  _scrollbar.value = 1;
            }

        }


        /// <summary>
        /// Reads the count that LoadWebJsonData stored, so it must run after that call. The result
        /// of CalculateCurWebIndex minus one is returned, floored at 0, so 3 gives 2 and 0 gives 0.
        /// </summary>
        private int GetCurWebPageIndex()
        {
            int count = GloabalDataManager.dagwWebCount[GloabalDataManager.valroviaModelType.ToString()];
            int curWebIndex = ToolSingleManager.CalculateCurWebIndex(count) ;

            if (curWebIndex > 0)
            {
                return  curWebIndex - 1;
            }
            else
            {
                return 0;
            }
        }

        string _dirName;

        private void CreateDirectory()
        {
		    _dirName = Application.persistentDataPath + "/Thumbnails/";
            // The parent Thumbnails folder is created first, then All and one folder per category
            // name.
            ToolSingleManager.CreateDirectory(Application.persistentDataPath, "Thumbnails");
		    ToolSingleManager.CreateDirectory(Application.persistentDataPath + "/Thumbnails", "All");
            ToolSingleManager.CreateDirectory(Application.persistentDataPath + "/Thumbnails", "Cultural_Relic");
            ToolSingleManager.CreateDirectory(Application.persistentDataPath + "/Thumbnails", "Game");
            ToolSingleManager.CreateDirectory(Application.persistentDataPath + "/Thumbnails", "Buildings");
            ToolSingleManager.CreateDirectory(Application.persistentDataPath + "/Thumbnails", "Portrait");
            ToolSingleManager.CreateDirectory(Application.persistentDataPath + "/Thumbnails", "Furniture");
            ToolSingleManager.CreateDirectory(Application.persistentDataPath + "/Thumbnails", "Other");
	    }
    }
}
