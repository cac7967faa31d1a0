/*
 * Drives the AR camera screen's button bar. Which buttons appear depends on
 * GloabalDataManager._arUIType: the scanning mode shows the scan button, the Kudan placement mode
 * shows put and re-put. Awake finds the buttons by child name and wires their handlers, and
 * Refresh sets visibility each time the page is shown. _kudanModelState records whether a model is
 * placed, and isCutScreen, set by the photo button, tells the next Refresh to restore put or
 * re-put from that state. During recording every button except the stop button is hidden until
 * recording ends.
 */
using UnityEngine;
using TinyTeam.UI;
using UnityEngine.UI;

namespace GarlaLia{
	public class ARUIPageView : TTUIPage ,InitUiInterface{
		GameObject scan_BTN;
		GameObject photo_BTN;
		GameObject video_BTN;
		GameObject back_BTN;
		GameObject share_BTN;
		GameObject put_BTN;
		GameObject rePut_BTN;
		GameObject recording_BTN;
        GameObject testLua_BTN;


		/// <summary>
		/// Pull after a successful placement, which shows re-put; Put otherwise. It changes only in
		/// SlamController callbacks and when tracking is lost at recording end.
		/// </summary>
		kudanModelState _kudanModelState;

		bool isCutScreen = false;

		static ARUIPageView instance;

		/// <summary>
		/// Chooses the prefab path by device model; iPhone X gets its own layout.
		/// </summary>
		public ARUIPageView() : base(UIType.Normal, UIMode.HideOther, UICollider.Normal)
        {

            //  查看当前手机类型
            if (ToolSingleManager.GetIphoneDev() == IphoneDevice.IphoneX){
                uiPath = "UIPrefab/ARUIPage_X";
            }else{
                uiPath = "UIPrefab/ARUIPage";
            }


        }

        public static ARUIPageView Instance{

            get{

                return instance;
            }

        }


        public override void Awake(GameObject go)
        {

            InitUI();

        }

        public override void Refresh()
        {
			// Kudan mode starts with only the put button; other modes show the scan button and the
			// scan hint page and start AR on every refresh.
			if (GloabalDataManager._arUIType == ARUIType.KudanUI) {

				put_BTN.SetActive (true);
				rePut_BTN.SetActive (false);
			} else {
			
				scan_BTN.SetActive(true);
				TTUIPage.ShowPage<GarlaLia.ScanLineTipPage> ();
				ARManager.Instance.StartAR();
			}
          
            photo_BTN.SetActive(true);
            video_BTN.SetActive(true);
            back_BTN.SetActive(true);
            share_BTN.SetActive(true);

			// When returning from the photo page, put or re-put is restored from the recorded
			// state instead of the default above; the flag is cleared afterwards either way.
			if (isCutScreen && GloabalDataManager._arUIType == ARUIType.KudanUI) {

				if (_kudanModelState == kudanModelState.Pull) {
				
					put_BTN.SetActive (false);
					rePut_BTN.SetActive (true);
				} else {
				
					put_BTN.SetActive (true);
					rePut_BTN.SetActive (false);
				}
			}
			isCutScreen = false;
        }

		/// <summary> 
		/// 重置按钮状态
		/// </summary>
		public void ResetPutBtnState(){
		
			put_BTN.SetActive (true);
			rePut_BTN.SetActive (false);
		}

        #region ———— 界面控制区 ——————
        #endregion

        #region ———— 按钮视图区 ————
        public GameObject GetBtnObj(string btn_path){

            // transform.Find returns null for a missing child, so a prefab without the named
            // button throws here.
            GameObject btn_obj = transform.Find(btn_path).gameObject;
            return btn_obj;
        }

        public void InitUI()
        {
			scan_BTN = GetBtnObj("SCAN_BTN");
			photo_BTN = GetBtnObj("Photo_BTN");
			video_BTN = GetBtnObj("Video_BTN");
			back_BTN = GetBtnObj("Back_BTN");
			share_BTN = GetBtnObj("Share_BTN");
            put_BTN = GetBtnObj("Put_BTN");
			rePut_BTN = GetBtnObj("RePut_BTN");
			recording_BTN = GetBtnObj("Recording_BTN");

			scan_BTN.GetComponent<Button>().onClick.AddListener(onclickScan);
			photo_BTN.GetComponent<Button>().onClick.AddListener(onclickPhoto);
			video_BTN.GetComponent<Button>().onClick.AddListener(onclickVideo);
			back_BTN.GetComponent<Button>().onClick.AddListener(onclickBack);
			share_BTN.GetComponent<Button>().onClick.AddListener(onclickShare);
			put_BTN.GetComponent<Button>().onClick.AddListener(onclickPut);
			rePut_BTN.GetComponent<Button>().onClick.AddListener(onclickReput);
			recording_BTN.GetComponent<Button>().onClick.AddListener(onclickRecording);

			// Instance is only set once InitUI has run, so it is null before the page's first
			// Awake.
			instance = this;

        }
        #endregion

        #region ———— 常用事件触发 ————  
        private void onclickScan(){

            // Restarts scanning: it shows the hint, restarts QR decoding and target catching,
            // cancels any running download and its spawned object, and resets the Lua state.
            TTUIPage.ShowPage<GarlaLia.ScanLineTipPage>();
			ARManager.Instance.StartDecodeQR();
			ToolSingleManager.OpenQrCodeAndTargetImgCatch();
            VuforiaController.Instance.SendActionListenerAllShow();
			SoundsManager.Instance.onClick_ScanBtn.Play ();
            GloabalDataManager.isDownLoading = false;
			DownLoadManager.Instance.DestoryInstanceGameObject ();
			DownLoadManager.Instance.StopDownLoad ();
			XluaSingler.Instance.RestLua ();
        }

		private void onclickPhoto(){
			// Flags the capture so that the next Refresh, after the photo page, restores the put
			// or re-put button.
			isCutScreen = true;
			SoundsManager.Instance.cutImgSound.Play ();
			TTUIPage.ShowPage<GarlaLia.PhotoViewPage>();
		}

		private void onclickVideo(){
			ShareSdkHandleManager.StartRecording();
			TTUIPage.ShowPage<GarlaLia.RecordingTimeViewPage>();
			VideoHideBtn();
		}

		private void onclickBack(){
			// In scanning mode, Back returns to the home pages and stops decoding, downloads and
			// the camera. In Kudan mode it sets the shared mode back to Vuforia and disables
			// Kudan, leaving no placement buttons.
			Hide();
			if (GloabalDataManager._arUIType == ARUIType.VuforiaUI) {
				TTUIPage.ShowPage<GarlaLia.NavigationView> ();
				TTUIPage.ShowPage<GarlaLia.NavigationTopView> ();
				TTUIPage.ShowPage<GarlaLia.HomeView> ();
				ARManager.Instance.AbortDecodeQR();
				DownLoadManager.Instance.StopDownLoad();
				DownLoadManager.Instance.DestoryInstanceGameObject ();
				VuforiaSetManager.StopCamera();
				TTUIPage.ClosePage<GarlaLia.ScanLineTipPage>();
				TTUIPage.ClosePage<GarlaLia.DownLoadingBarPage>();
				scan_BTN.SetActive(false);
				XluaSingler.Instance.RestLua ();
			} else {
				GloabalDataManager._arUIType = ARUIType.VuforiaUI;
				SlamController.Instance.OnDisableKudan ();
				put_BTN.SetActive (false);
				rePut_BTN.SetActive (false);
				TTUIPage.ClosePage<GarlaLia.DownLoadingBarPage>();
			}
			isCutScreen = false;
		}

		private void onclickShare(){
			FourDwebData webModeData = GloabalDataManager._FourDwebData;
			if(webModeData!=null){
				ShareSdkHandleManager.ShareUrl(webModeData.modeluuId);
			}
		}

		private void onclickPut(){
				// Each tap replaces the handler, so repeated placements keep a single handler on
				// LoseTactingHandle.
				SlamController.Instance.LoseTactingHandle = () => {

					put_BTN.SetActive(true);
					rePut_BTN.SetActive(false);
					_kudanModelState = kudanModelState.Put;   
				};
       

            // On success the model counts as placed and the re-put button replaces put.
            SlamController.Instance.MarkerlessClicked(()=>{
                
				put_BTN.SetActive(false);
				rePut_BTN.SetActive(true);
				_kudanModelState = kudanModelState.Pull;
            });
		}

		private void onclickReput(){
            // Re-put uses the same SlamController call but returns to the put state.
            SlamController.Instance.MarkerlessClicked(()=>{
                
				put_BTN.SetActive(true);
				rePut_BTN.SetActive(false);
				_kudanModelState = kudanModelState.Put;
            });
		}

		private void onclickRecording(){
			VideoEndShowBtn();
			ShareSdkHandleManager.StopRecording();
		}

        private void onclickTestLua(){

            ZxingQRManager.Instance.ForTestLua();
        }

		/// <summary>
		/// While recording, only recording_BTN stays visible; VideoEndShowBtn reverses this.
		/// </summary>
		private void VideoHideBtn(){
			if(GloabalDataManager._arUIType == ARUIType.KudanUI){
				
				rePut_BTN.SetActive(false);
				put_BTN.SetActive(false);
			}else{
				scan_BTN.SetActive(false);
			}
			recording_BTN.SetActive(true);
			photo_BTN.SetActive(false);
			video_BTN.SetActive(false);
			back_BTN.SetActive(false);
			share_BTN.SetActive(false);
		}

		private void VideoEndShowBtn(){
			TTUIPage.ClosePage<GarlaLia.RecordingTimeViewPage>();
			if(GloabalDataManager._arUIType == ARUIType.KudanUI){
				// If tracking was lost during recording, the model is treated as unplaced, so put
				// is shown.
				if (SlamController.Instance.isLoseTract) {
					_kudanModelState = kudanModelState.Put;
				}
					
				if(_kudanModelState == kudanModelState.Put){

					put_BTN.SetActive(true);
					rePut_BTN.SetActive(false);

				}else{

					rePut_BTN.SetActive(true);
					put_BTN.SetActive(false);

				}
			}else{
				scan_BTN.SetActive(true);
			}
			recording_BTN.SetActive(false);
			photo_BTN.SetActive(true);
			video_BTN.SetActive(true);
			back_BTN.SetActive(true);
			share_BTN.SetActive(true);
		}
		#endregion

    }

}
