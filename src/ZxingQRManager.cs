/*
 * Decodes QR codes from Vuforia camera frames on a background thread and turns the text into
 * download or page info in GloabalDataManager. Init configures a ZXing reader for QR codes only
 * and registers the Vuforia start, per-frame and pause callbacks. Once
 * QRCodeTrackableEventHandler.isCatchQRImag is set, OnTrackablesUpdated starts a repeating grab
 * that stores a grayscale frame in QCARoutput every 0.4 s. The thread from StartDecodQRThread
 * polls that field every 200 ms. On a successful decode it calls GetExtractionUrlInfo, sets
 * isDecoded and exits. The next frame callback then cancels the grab.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using ZXing;
using ZXing.QrCode;
using Vuforia;



//ArCamera的直接转移到 二维码场景图移动来了,机位只是在ArCamera_CS做了一般的移动
/// <summary>
/// 二维码解算管理器
//名称：  解码器
//1.所有与二维码相关的业务
//2.为业务ui提供接口
///与高通的解码真正实现移动分离
/// </summary>
public class ZxingQRManager : MonoBehaviour
{
    //图片格式
    Image.PIXEL_FORMAT IMAGE_PIXEL_FORMAT;

    /// <summary>
    /// True once SetFrameFormat for the grayscale format has succeeded; OnTrackablesUpdated retries
    /// while it is false, and pausing clears it.
    /// </summary>
    bool is_RegisterFormat = false;
    //条码读取器
    BarcodeReader _barcodeReader;

    //      创建QRThread线程
    //在此方法运行糊线程
    Thread QrScanThread;
    //线程开启,辨别是否为转化解析对象
    bool isQuitThread = true;


    //高通图片对象
    Image QCARoutput;
    /// <summary>
    /// Gates tap-to-focus; set true by Init and by each new thread start, false by
    /// AbortDecodeThread.
    /// </summary>
    bool canSetFocusMode = false;

    /// <summary>
    /// Assigned in Start rather than Awake, so Instance stays null until this component's Start has
    /// run.
    /// </summary>
    static ZxingQRManager instance = null;

    public static ZxingQRManager Instance
    {
        get
        {
            return instance;
        }
    }


    void Start()
    {
        Init();
        instance = this;

    }

    /// <summary>
    /// 激活
    /// </summary>
    public void Activation()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Written by the decode thread on success and read and cleared by OnTrackablesUpdated on the
    /// main thread, which then stops grabbing frames.
    /// </summary>
    bool isDecoded = false;
    /// <summary>
    /// Lets OnTrackablesUpdated start the repeating grab only once per thread start. It stays false
    /// after that until StartDecodQRThread sets it true again.
    /// </summary>
    bool isOnce = true;

    //专门用来测试的lua文件下载
    public void ForTestLua()
    {
        // This text has no qr.example prefix, so GetExtractionUrlInfo takes its other branch. That
        // branch clears the download info and builds UrlLuaInfo from the part between "id=" and
        // "E_id".
        GetExtractionUrlInfo("http://www.baidu.com?id=lululuE_id");
        QCARoutput = null;
        isDecoded = true;
        GloabalDataManager.IsDecodsuccesse = true;
        //从解析完成到1.截图失败 或者 2.缓存失败  不管是成功还是失败都关闭解码器识别 
        ToolSingleManager.CloseQrCodeAndTargetImgCatch();
    }

    //图片模式设置摄像头   
    void Update()
    {
        // Runs every frame; it does nothing unless canSetFocusMode is true.
        AutoSetFocusMode();


        //专门用来测试的lua文件下载
        if (Input.GetKeyDown(KeyCode.P))
        {
            // Same steps as ForTestLua with a different id, triggered by the P key.
            GetExtractionUrlInfo("http://www.baidu.com?id=cubedevE_id");
            QCARoutput = null;
            isDecoded = true;
            GloabalDataManager.IsDecodsuccesse = true;

            //从解析完成到1.截图失败 或者 2.缓存失败  不管是成功还是失败都关闭解码器识别 
            ToolSingleManager.CloseQrCodeAndTargetImgCatch();
        }


    }

    //识别参数设置
    void Init()
    {
        //条码识别
        _barcodeReader = new ZXing.BarcodeReader();
        //是否自动旋转图片，使其适合条码排列
        _barcodeReader.AutoRotate = false;
        //不用高精度识别模式
        _barcodeReader.Options.TryHarder = false;
        //是否要将图片颜色反相之后再尝试识别，对那些背景是黑的，然后格子是白的条码有用
        _barcodeReader.TryInverted = false;

        // A fresh list holding only QR_CODE restricts decoding to that format.
        _barcodeReader.Options.PossibleFormats = new List<BarcodeFormat>();
        _barcodeReader.Options.CharacterSet = "UTF-8";

        _barcodeReader.Options.PossibleFormats.Add(ZXing.BarcodeFormat.QR_CODE);


        //设置图片模式
        IMAGE_PIXEL_FORMAT = Image.PIXEL_FORMAT.GRAYSCALE;

        //具体无用,开启高通相机,防止识别失败
        VuforiaARController.Instance.RegisterVuforiaStartedCallback(OnVuforiaStarted);
        //注册每帧都回调的摄像机,
        VuforiaARController.Instance.RegisterTrackablesUpdatedCallback(OnTrackablesUpdated);
        // Pausing unregisters the frame format and resuming registers it again.
        VuforiaARController.Instance.RegisterOnPauseCallback(OnPause);

        canSetFocusMode = true;

        // Relies on DownLoadManager.Instance already existing when this Start runs.
        DownLoadManager.Instance.StartInitDownLoad();

    }

    /// <summary>
    /// 图片反馈设置镜头
    /// </summary>
    void AutoSetFocusMode()
    {
        if (canSetFocusMode == false)
        {
            return;
        }
        // Each release of the primary mouse button or touch re-applies continuous autofocus.
        if (Input.GetMouseButtonUp(0))
        {
            // 自动对焦设置，使用Unity中提供的接口
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
        }
    }

    /// <summary>
    /// 切换到识别二维码活动,开启解算线程
    /// </summary>
    public void StartDecodQRThread()
    {
        //线程不存在或为空的话
        if (QrScanThread == null)
        {
            // A new thread is created only when none exists or the previous one has finished.
            // While one is still alive, the call changes nothing, not even the flags.
            canSetFocusMode = true;
            //线程解算
            isQuitThread = true;
            isOnce = true;
            QrScanThread = new Thread(DecodeQR);
            QrScanThread.Start();
        }
        else
        {
            if (QrScanThread.IsAlive == false)
            {
                canSetFocusMode = true;
                //线程解算
                isQuitThread = true;
                isOnce = true;
                QrScanThread = new Thread(DecodeQR);
                QrScanThread.Start();
            }
        }
    }

    /// <summary>
    /// 离开识别场景,关闭二维码解算
    /// </summary>
    public void AbortDecodeThread()
    {
        // Only sets flags; the thread is neither joined nor aborted and exits when its loop next
        // tests isQuitThread.
        canSetFocusMode = false;
        isQuitThread = false;
        isOnce = false;
        QCARoutput = null;
    }

    //分线程解析二维码
    void DecodeQR()
    {
        print("******************* 进入解码线程 *****************");
        // Each pass sleeps 200 ms before looking at the field, so a frame waits up to that long
        // before decoding.
        while (isQuitThread)
        {
            //线程休眠秒数
            Thread.Sleep(200);
            // The main thread replaces or clears the field, so one frame is read once.
            Image frame = QCARoutput;
            if (frame != null)
            {
                // An exception leaves QCARoutput as it is, so the same frame is tried again next
                // pass unless a new grab has replaced it.
                try
                {
                    // decode the current frame
                    var result = _barcodeReader.Decode(frame.Pixels, frame.BufferWidth, frame.BufferHeight, RGBLuminanceSource.BitmapFormat.Gray8);
                    if (result != null)
                    {
                        print("QR Code  Result value is : " + result.Text);

                        // Runs on this worker thread, so the parsing and the GloabalDataManager
                        // writes happen off the main thread.
                        GetExtractionUrlInfo(result.Text);
                        result = null;
                        QCARoutput = null;
                        isDecoded = true;
                        GloabalDataManager.IsDecodsuccesse = true;
                        //从解析完成到1.截图失败 或者 2.缓存失败  不管是成功还是失败都关闭解码器识别 
                        ToolSingleManager.CloseQrCodeAndTargetImgCatch();
                        // The thread ends after the first success; another decode needs a new
                        // StartDecodQRThread call.
                        break;
                    }
                    else
                    {
                        //如果解码器解码失败则把Qr的值置为空
                        QCARoutput = null;
                    }
                }
                catch (Exception ex)
                { print("************ Error ***************** " + ex.ToString()); }
            }
        }
        print("******************* 线程结束 *****************");

    }

    //开启高通
    private void OnVuforiaStarted()
    {
        //在帧更新是获取图像，而不是OnTrackablesUpdated
        if (CameraDevice.Instance.SetFrameFormat(IMAGE_PIXEL_FORMAT, true))
        {
            // Both outcomes only set is_RegisterFormat; on failure OnTrackablesUpdated keeps
            // retrying each frame.
            Debug.Log("Successfully registered pixel format " + IMAGE_PIXEL_FORMAT.ToString());
            is_RegisterFormat = true;
        }
        else
        {
            Debug.LogError("Failed to register pixel format " + IMAGE_PIXEL_FORMAT.ToString() +
            "\n the format may be unsupported by your device;" +
            "\n consider using a different pixel format.");
            is_RegisterFormat = false;
        }
    }

    /// <summary>
    /// 高通每帧更新回调
    /// </summary>
    private void OnTrackablesUpdated()
    {
        if (!is_RegisterFormat)
        {
            // Retries registration each frame until it holds.
            is_RegisterFormat = CameraDevice.Instance.SetFrameFormat(IMAGE_PIXEL_FORMAT, true);
        }

        // The first grab comes 0.2 s after the handler reports a QR image, then one every 0.4 s.
        // The method is named by string, so renaming LockdecodePross silently breaks this.
        if (QRCodeTrackableEventHandler.isCatchQRImag && isOnce == true)
        {
            isOnce = false;
            InvokeRepeating("LockdecodePross", 0.2f, 0.4f);
        }

        //解码结束,关闭高通更新获取当前高通具体图源
        if (isDecoded)
        {
            // Stops grabbing by the same string name and clears both the pending frame and the
            // flag. Grabbing resumes only after a thread restart resets isOnce.
            CancelInvoke("LockdecodePross");
            QCARoutput = null;
            isDecoded = false;
        }
    }

    /// <summary>
    /// 锁解码
    /// </summary>

    void LockdecodePross()
    {
        // Overwrites any frame the thread has not taken yet, so the thread only ever sees the
        // latest grab.
        QCARoutput = CameraDevice.Instance.GetCameraImage(IMAGE_PIXEL_FORMAT);
    }

    private void OnPause(bool paused)
    {
        if (paused)
        {
            Debug.Log("App was paused");
            UnregisterFormat();
        }
        else
        {
            Debug.Log("App was resumed");
            RegisterFormat();
        }
    }

    /// <summary>
    /// 清除图
    /// </summary>
    private void UnregisterFormat()
    {
        Debug.Log("Unregistering camera pixel format " + IMAGE_PIXEL_FORMAT.ToString());
        // Passing false removes the format from the camera's frame output.
        CameraDevice.Instance.SetFrameFormat(IMAGE_PIXEL_FORMAT, false);
        is_RegisterFormat = false;
    }

    /// <summary>
    /// 注册图片格式
    /// </summary>
    private void RegisterFormat()
    {
        // Same registration as OnVuforiaStarted, repeated on resume.
        if (CameraDevice.Instance.SetFrameFormat(IMAGE_PIXEL_FORMAT, true))
        {
            Debug.Log("Successfully registered camera pixel format " + IMAGE_PIXEL_FORMAT.ToString());
            is_RegisterFormat = true;
        }
        else
        {
            Debug.LogError("Failed to register camera pixel format " + IMAGE_PIXEL_FORMAT.ToString());
            is_RegisterFormat = false;
        }
    }

    void OnDestroy()
    {
        if (QrScanThread != null)
        {
            if (QrScanThread.IsAlive)
            {
                // A live decode thread is forcibly ended when this object is destroyed; one that
                // has already left its loop is left alone.
                QrScanThread.Abort();
            }
        }
    }


    /// <summary>
    /// 获取url截取的信息
    /// </summary>
    /// <param name="OriginalUrl">Original URL.</param>
    private bool GetExtractionUrlInfo(string OriginalUrl)
    {
        bool isNormalUrl = OriginalUrl.Contains("http://qr.example/");
        string[] result = OriginalUrl.Split(new string[] { "http://qr.example/", ".html" }, StringSplitOptions.RemoveEmptyEntries);
        BaseDownLoad currDownloadInfo = new BaseDownLoad();
        if (result != null && isNormalUrl)
        {
            print("result is " + result[0]);
            // Cleared first, so the w, p and fallback branches leave no download info behind.
            GloabalDataManager.baseDownloadingInfo = null;
            // Check order matters. The two fixed codes map to ids "a" and "h". Otherwise any text
            // with an 'a' beats 'h', 'w' and 'p'. For example, "wah" becomes an ordinary bundle
            // with id "wah", while "0000000h" also gets the ordinary bundle type.
            if (result[0].Contains("0000000a"))
            {
                currDownloadInfo.SetDownloadInfo("a", MelroliaEmnu.AppLoadingBundleType.FitOrdinary_TrackImage_Bundle, MelroliaEmnu.AppRecongnizeType.ReadingQRCode);
                GloabalDataManager.baseDownloadingInfo = currDownloadInfo;
                return true;
            }
            else if (result[0].Contains("0000000h"))
            {
                currDownloadInfo.SetDownloadInfo("h", MelroliaEmnu.AppLoadingBundleType.FitOrdinary_TrackImage_Bundle, MelroliaEmnu.AppRecongnizeType.ReadingQRCode);
                GloabalDataManager.baseDownloadingInfo = currDownloadInfo;
                return true;
            }
            else if (result[0].Contains("a"))
            {
                currDownloadInfo.SetDownloadInfo(result[0], MelroliaEmnu.AppLoadingBundleType.FitOrdinary_TrackImage_Bundle, MelroliaEmnu.AppRecongnizeType.ReadingQRCode);
                GloabalDataManager.baseDownloadingInfo = currDownloadInfo;
                return true;
            }
            else if (result[0].Contains("h"))
            {
                // Only this branch uses the QR-code bundle type: the text contains 'h' but no 'a'
                // and is not the fixed "0000000h" code.
                currDownloadInfo.SetDownloadInfo(result[0], MelroliaEmnu.AppLoadingBundleType.FitQrCode_TrackImage_Bundle, MelroliaEmnu.AppRecongnizeType.ReadingQRCode);
                GloabalDataManager.baseDownloadingInfo = currDownloadInfo;
                return true;
            }
            // web端的web
            else if (result[0].Contains("w"))
            {
                // The w and p branches keep the path text in dealOrginalUrl and create no download
                // info.
                GloabalDataManager.dealOrginalUrl = string.Empty;
                GloabalDataManager.dealOrginalUrl = result[0];
                return true;
            }
            // web端独立人像
            else if (result[0].Contains("p"))
            {
                Debug.Log("人像数据");
                GloabalDataManager.dealOrginalUrl = string.Empty;
                GloabalDataManager.dealOrginalUrl = result[0];
                return true;
            }
            else
            {
                // Prefixed text with none of the known letters clears dealOrginalUrl but still
                // returns true.
                GloabalDataManager.dealOrginalUrl = string.Empty;
                return true;
            }
        }
        else
        {
            // Text without the prefix clears both the download info and dealOrginalUrl before the
            // lua id is read.
            GloabalDataManager.baseDownloadingInfo = null;
            GloabalDataManager.dealOrginalUrl = string.Empty;
            //截取表情字段,
            string lua = ToolSingleManager.SplitStrValue("id=", "E_id", OriginalUrl);
            GloabalDataManager._urlLuaInfo = null;
            // Replaced with a new object each time, built from whatever lies between "id=" and
            // "E_id".
            GloabalDataManager._urlLuaInfo = new UrlLuaInfo(lua);
            return false;
        }
    }

}
