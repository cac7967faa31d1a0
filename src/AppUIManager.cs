/*
 * Keeps one MonoBehaviour that survives scene loads and handles several app-wide jobs: it opens
 * the start pages, runs one-second timers for a recording clock and a device status bar, captures
 * screenshots, and animates cache clearing. Pages first hand it their Text and Image components
 * through StartRecording, InitDevicedInfo and RegistDelComponent. The repeating Invoke or
 * coroutine then writes into those stored references, so starting a timer or calling
 * DeleteFileAction before registering leaves null fields. The static Instance is set in Awake, so
 * it stays null until this component has woken.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TinyTeam.UI;

public class AppUIManager : MonoBehaviour {


    #region 变量区

    /// <summary>
    /// Holds whichever AppUIManager ran Awake last; a second copy would overwrite it.
    /// </summary>
    static AppUIManager instance;
    GameObject UIRootObj;
    private int _secondVal;
    private int _minuteVal;
    private Text _timeTxt;
    private GameObject _sigNetImg;
    private GameObject _sigWifiImg;
    private GameObject _sigErrImg;
    private Text _timeDateTxt;
    private Text _electricTxt;
    private Image _electricImg;
    /// <summary>
    /// _cutImg and imagebytes hold the latest screenshot; CutImg clears both at its start and fills
    /// them only when the capture finishes.
    /// </summary>
    private Texture2D _cutImg;
    private byte[] imagebytes;
    private Text _delPercent_txt;
    private Image _del_img;
    #endregion

    #region  ———— Getters And Setters ————

    public static AppUIManager Instance
    {
        get
        {

            return instance;
        }
    }
    #endregion


    #region  ———— 常用系统方法 ————

    void Awake()
    {

        // Instance is assigned before InitUIShow runs, so anything called while those pages are
        // shown finds it set.
        instance = this;
        InitUIShow();
        UIRootObj = GameObject.Find("UIRoot");
        // Keeps the UIRoot object alive across scene loads along with the pages under it.
        DontDestroyOnLoad(UIRootObj);
    }
    #endregion


	// 刷数据管理类
	#region  初始化Navigation界面



	public void InitUIShow()
	{

         TTUIPage.ShowPage<GarlaLia.NavigationView> ();
		TTUIPage.ShowPage<GarlaLia.NavigationTopView> ();
		TTUIPage.ShowPage<GarlaLia.HomeView> ();
	}


	#endregion

	#region  记录视屏计录时间

	/// <summary>
	/// 停止录制
	/// </summary>
	public void StopRecording() {
		// Resets the clock text and counters; _timeTxt must already have been set by
		// StartRecording.
		_timeTxt.text = "00.00";
		_secondVal = 0;
		_minuteVal = 0;
		CancelInvoke("Recording");
	}

	/// <summary>
	/// 开始录制
	/// </summary>
	/// <param name="text">Text.</param>
	public void StartRecording(Text text) {
		_timeTxt = text;
		// Ticks at once and then every second, and Recording increments before drawing, so the
		// first text shown is 00.01.
		InvokeRepeating("Recording", 0f, 1f);
	}

	/// <summary>
	/// 录制
	/// </summary>
	private void Recording() {
		// Counts ticks as minutes and seconds in MM.SS form with zero-padded fields, e.g. after 65
		// ticks the minute is 1 and the second 5, giving 01.05; from minute 10 on, the minute
		// field is printed without padding.
		_secondVal++;
		if (_secondVal >= 60) {
			_secondVal = 0;
			_minuteVal++;
		}

		if (_minuteVal <= 9) {
			if (_secondVal <= 9) {
				_timeTxt.text = "0" + _minuteVal.ToString()+".0" + _secondVal.ToString();
			} else {
				_timeTxt.text = "0" + _minuteVal.ToString()+"." + _secondVal.ToString();
			}
		} else {
			if (_secondVal <= 9) {
				_timeTxt.text = _minuteVal.ToString()+".0" + _secondVal.ToString();
			} else {
				_timeTxt.text = _minuteVal.ToString()+"." + _secondVal.ToString();
			}	
		}
	}

	#endregion

	#region  记录Device状态

    /// <summary>
    /// 刷新并设置Device
    /// </summary>
    /// <param name="sigNetImg">Sig net image.</param>
    /// <param name="sigWifiImg">Sig wifi image.</param>
    /// <param name="sigErrImg">Sig error image.</param>
    /// <param name="timeDateTxt">Time date text.</param>
    /// <param name="electricTxt">Electric text.</param>
    /// <param name="electricImg">Electric image.</param>
	public void InitDevicedInfo(GameObject sigNetImg,GameObject sigWifiImg,GameObject sigErrImg,Text timeDateTxt,Text electricTxt,Image electricImg) {
		_sigNetImg = sigNetImg;
		_sigWifiImg = sigWifiImg;
		_sigErrImg = sigErrImg;
		_timeDateTxt = timeDateTxt;
		_electricTxt = electricTxt;
		_electricImg = electricImg;
	}

    /// <summary>
    /// Starts the monitor dev.
    /// </summary>
	public void StartMonitorDev() {
		InvokeRepeating("UpdateDeviceInfo", 0f, 1f);
	}

    /// <summary>
    /// Stops the monitor dev.
    /// </summary>
	public void StopMonitorDev() {
		CancelInvoke("UpdateDeviceInfo");
	}

    /// <summary>
    /// 更新Device信息
    /// </summary>
	private void UpdateDeviceInfo() {
		// Battery level in the 0–1 range is shown as a percentage, e.g. 0.75 becomes 75%, and the
		// same value sets the battery image fill.
		_electricTxt.text = (SystemInfo.batteryLevel*100f).ToString("G7")+"%";
		int minute = System.DateTime.Now.Minute;
		// Only the minute is padded, so five past nine reads 9:05.
		string minuteText = minute < 10 ? "0" + minute.ToString() : minute.ToString();
		_timeDateTxt.text = System.DateTime.Now.Hour.ToString()+":"+minuteText;
		_electricImg.fillAmount = SystemInfo.batteryLevel;

		// Each reachability state turns on its own icon and hides the other two.
		if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			_sigNetImg.SetActive(true);
			_sigWifiImg.SetActive(false);
			_sigErrImg.SetActive(false);
		}

		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			_sigWifiImg.SetActive(true);
			_sigNetImg.SetActive(false);
			_sigErrImg.SetActive(false);
		}

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			_sigErrImg.SetActive(true);
			_sigNetImg.SetActive(false);
			_sigWifiImg.SetActive(false);
		}
	}

	#endregion

	#region  截取当前图片

    /// <summary>
    /// 截屏
    /// </summary>
    /// <param name="start_callback">Start_callback.</param>
    /// <param name="complete_callback">Complete_callback.</param>
	public void CutScreen(Action start_callback,Action complete_callback) {
		// Runs as a coroutine because the capture must wait for the end of a frame before reading
		// the screen.
		StartCoroutine(CutImg(start_callback,complete_callback));
	}

    /// <summary>
    /// Gets the cut image.
    /// </summary>
    /// <returns>The cut image.</returns>
	public Texture2D GetCutImg() {
		// Null while a capture is in progress, since CutImg clears it first.
		return _cutImg;
	}

    /// <summary>
    /// 提取非压缩Texture数据
    /// </summary>
    /// <returns>The image bytes.</returns>
	public byte[] GetImgBytes() {
		return imagebytes;
	}

    /// <summary>
    /// 提取Img
    /// </summary>
    /// <returns>The image.</returns>
    /// <param name="callback">Callback.</param>
    /// <param name="complete_callback">Complete_callback.</param>
	private IEnumerator CutImg(Action callback,Action complete_callback) {
		_cutImg = null;
		if (imagebytes != null) {
			// Zeroes the previous capture's bytes in place, so a caller still holding that array
			// sees zeros; a new array replaces it once encoding is done.
			Array.Clear(imagebytes,0,imagebytes.Length);
		}
     
		if (callback != null) {
			// The start callback runs before the frame waits, so any UI changes it makes are
			// already in the pixels read below.
			callback();
		}

		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex_value = new Texture2D(width,height,TextureFormat.RGB24,false);
		yield return new WaitForEndOfFrame();
		// Copies the whole screen into the texture; this must come after WaitForEndOfFrame so that
		// rendering of the frame is complete.
		tex_value.ReadPixels(new Rect(0,0,width,height),0,0);
		tex_value.Apply();
		// The JPG is encoded before Compress, so the bytes come from the uncompressed pixels;
		// GetCutImg returns the compressed texture.
		imagebytes = tex_value.EncodeToJPG();
		tex_value.Compress(false);
		_cutImg = tex_value;
		tex_value = null;
		if (complete_callback != null) {
			complete_callback();
		}
	}

	#endregion

	#region  删除缓存
	/// <summary>
	/// 记录使用组件
	/// </summary>
	public void RegistDelComponent(Text delTxt,Image delImg) {
		_delPercent_txt = delTxt;
		_del_img = delImg;
	}

    /// <summary>
    /// Deletes the file action.
    /// </summary>
    /// <returns>The file action.</returns>
	public int DeleteFileAction() {
		// Maps cache size to an animation length and a return code. A size of 0 gives -1 and no
		// page. 1–4 gives 0.3 s and 0, and 5–19 gives 0.4 s and 1. 40–79 gives 1.5 s and 3, 80–119
		// gives 2 s and 4, and 120 and up gives 3 s and 5. A negative size shows the tip page but
		// starts no animation and returns 0.
		int cache = ToolSingleManager.GetCacheSize();
		if (cache == 0) {
			Debug.LogFormat("===============缓存已清空=================");
			return -1;
		}
		TTUIPage.ShowPage<GarlaLia.DeleteFileTipPage>();
		if (cache>0 && cache < 5) {
			StartCoroutine(DeleteAniAction(0.3f));
			return 0;
		}
		if (cache>=5 && cache < 20) {
			StartCoroutine(DeleteAniAction(0.4f));
			return 1;
		}
		// Sizes 5–19 have already returned above, so this branch covers only 20–39, giving 0.6 s
		// and code 2.
		if (cache>=5 && cache < 40) {
			StartCoroutine(DeleteAniAction(0.6f));
			return 2;
		}
		if (cache>=40 && cache < 80) {
			StartCoroutine(DeleteAniAction(1.5f));
			return 3;
		}
		if (cache>=80 && cache < 120) {
			StartCoroutine(DeleteAniAction(2f));
			return 4;
		}
		if (cache>=120) {
			StartCoroutine(DeleteAniAction(3f));
			return 5;
		}
		return 0;
	}

    /// <summary>
    /// 清理缓存动画
    /// </summary>
    /// <returns>The action.</returns>
    /// <param name="time">Time.</param>
	private IEnumerator DeleteAniAction(float time) {
		// Adds frame time until it reaches time seconds; per is the 0–1 progress, e.g. with time
		// 0.6 and 0.3 s elapsed, per is 0.5.
		float value = 0f;
		float per = 0f;
        while (true)
        {
            yield return new WaitForEndOfFrame();
			value += Time.deltaTime;
			per = Mathf.InverseLerp(0,time,value);
			// The text uses progress rounded to two places, so 0.456 shows 46%, while the fill
			// uses the unrounded value.
			float perTxt = (float)Math.Round(per, 2);
			_delPercent_txt.text = (perTxt*100f).ToString("G7")+"%";
			_del_img.fillAmount = per;
            if (value>= time)
            {
				break;
            }
        }




		// Once the bar is full, closes the tip page, then closes and reopens the settings page so
		// that it is shown again.
		TTUIPage.ClosePage<GarlaLia.DeleteFileTipPage>();
		TTUIPage.ClosePage<GarlaLia.SettingPageView>();
		TTUIPage.ShowPage<GarlaLia.SettingPageView>();
	}
	#endregion





}
