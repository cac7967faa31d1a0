/*
 * Connects the app to ShareSDK for social sharing and to ShareREC for screen recording. Unity runs
 * Start on this component, which fetches the ShareSDK component from the same GameObject into the
 * static ssdk and wires five result callbacks. The static share methods therefore only work after
 * that has run. StopRecording installs onStopped, which fills in the recording's caption and
 * attributes and then opens the ShareREC share screen. ShareScreenShot and ShareUrl build
 * ShareContent and hand it to the ShareSDK platform picker, and results come back through the
 * instance handlers, which only print them.
 */
using System;
using UnityEngine;
using System.Collections;
using cn.sharesdk.unity3d;
using cn.sharerec;

public class ShareSdkHandleManager : MonoBehaviour {
	/// <summary>
	/// Static so the static share methods can reach the component set up in Start; it stays null
	/// until Start has run.
	/// </summary>
	public static ShareSDK ssdk;
	private string share_callback = string.Empty;
	private string screenShot_path;
	/// <summary>
	/// ShareUrl overwrites this with one of two bases before every use, so the initial value is
	/// never read there.
	/// </summary>
	private static string FDwebBaseUrl = "http://www.modelsite.example/view.html?m=";

	// Use this for initialization
	private void Start () {
		ssdk = this.gameObject.GetComponent<ShareSDK> ();
		ssdk.authHandler = OnAuthResultHandler;
		ssdk.shareHandler = OnShareResultHandler;
		ssdk.showUserHandler = OnGetUserInfoResultHandler;
		ssdk.getFriendsHandler = OnGetFriendsResultHandler;
        ssdk.followFriendHandler = OnFollowFriendResultHandler;
	}

    /// <summary>
    /// 开始录制
    /// </summary>
    public static void StartRecording()
    {
        // Recording starts only where ShareREC reports it is available, and the start callback is
        // registered before StartRecorder so it is already in place.
        if (ShareREC.IsAvailable())
        {
            ShareREC.OnRecorderStartedHandler = onStarted;
            ShareREC.StartRecorder();
        }
    }
    private static void onStarted()
    {
        Debug.Log("============== onStarted ");
    }

    /// <summary>
    /// 结束录制
    /// </summary>
    public static void StopRecording()
    {
         // There is no availability check here; the stop callback is set before StopRecorder so
         // that onStopped runs when recording ends.
         ShareREC.OnRecorderStoppedHandler = onStopped;
        ShareREC.StopRecorder();
    }

    /// <summary>
    /// Runs after recording stops: it sets a caption and four fixed custom attributes, registers
    /// the return and platform-selection callbacks, adds a menu entry named CustomPlatform and only
    /// then opens the share screen, so all of these apply to it.
    /// </summary>
    private static void onStopped()
    {
        ShareREC.SetText("4VALROVIA MelroliaCode");
        ShareREC.AddCustomAttr("score", "5000");
        ShareREC.AddCustomAttr("name", "4VALROVIA MelroliaCode");
        ShareREC.AddCustomAttr("brand", "4VALROVIA MelroliaCode !");
        ShareREC.AddCustomAttr("level", "10");
        ShareREC.OnReturnFromShareHandler = OnReturned;
        ShareREC.OnPlatformSelectedHandler = OnPlatformSelected;
        ShareREC.AddCustomPlatform("CustomPlatform");

        ShareREC.ShowShare();
    }

    private static void recordFinishedHandler(Exception ex)
    {
        if (ex == null)
        {
        }
    }

    private static void OnReturned()
    {
        Debug.Log("============== I am BACK!!!!");
    }


    /// <summary>
    /// Called when an entry in the ShareREC share menu is picked; name is the entry and mp4 the
    /// recorded video, whose local file path is logged.
    /// </summary>
    private static void OnPlatformSelected(string name, MP4 mp4)
    {
        Debug.Log("menu \"" + name + "\" is selected");
        Debug.Log("******************** video path:" + mp4.getLocalPath());
    }

	/// <summary>
	/// 分享截图
	/// </summary>
	/// <param name="path">图片路径.</param>
	public static void ShareScreenShot(string path)
	{
		// Builds image-only content from a local file path and opens the ShareSDK platform picker
		// with it, passing null instead of a platform list.
		ShareContent content = new ShareContent ();
		content.SetImagePath (path);
		content.SetShareType (ContentType.Image);

		ssdk.ShowPlatformList(null, content, 100, 100);
	}

    /// <summary>
    /// 分享模型链接
    /// </summary>
    /// <param name="modelUrlID">模型链接地址.</param>
    public static void ShareUrl(string modelUrlID)
    {
        // A null id shares the fixed homepage and logo in the else branch, while any non-null id,
        // even an empty one, builds model-specific links.
        if (modelUrlID != null)
        {
            string view_url;
            string thumbnailUrl;
            // Contains is case-sensitive and matches a p anywhere, so an id such as "ap12" takes
            // this branch; here the page link is built from dealOrginalUrl rather than modelUrlID.
            if (GloabalDataManager.dealOrginalUrl.Contains("p"))//判断是头像
            {
                FDwebBaseUrl = "http://model3d.modelsite.example/head/headModel.html?m=";
                view_url = FDwebBaseUrl + GloabalDataManager.dealOrginalUrl;
                thumbnailUrl = "http://model3d.modelsite.example/head/" + GloabalDataManager.dealOrginalUrl + "/QRCode/" +
                GloabalDataManager.dealOrginalUrl + "_thumb.png";
            }
            else
            {
                // Example: with dealOrginalUrl "abc" and modelUrlID "m1", view_url is the view
                // base plus "m1" and the thumbnail ends in "/AR/abc/QRCode/abc_thumb.png"; the
                // head branch uses "/head/" and dealOrginalUrl in both links.
                FDwebBaseUrl = "http://www.modelsite.example/view.html?m=";
                view_url = FDwebBaseUrl+modelUrlID;
                thumbnailUrl = "http://model3d.modelsite.example/AR/" + GloabalDataManager.dealOrginalUrl + "/QRCode/" +
                    GloabalDataManager.dealOrginalUrl + "_thumb.png";
                UnityEngine.Debug.LogFormat("thumbnail  {0}   view_url  {1}", thumbnailUrl, view_url);
            }

            // content is only a container. WeChat and QQ each get their own customised content
            // through SetShareContentCustomize.
            ShareContent content = new ShareContent();
            // WeChat and QQ get identical webpage content, with title link, site link and target
            // URL all set to view_url and the thumbnail as the preview image.
            ShareContent wx_friend = new ShareContent();
            wx_friend.SetText("快来看看我在4Dweb里的精彩展示吧！");
            wx_friend.SetImageUrl(thumbnailUrl);
            wx_friend.SetTitle("4Dweb your models universe ");
            wx_friend.SetTitleUrl(view_url);
            wx_friend.SetSite("4Dweb");
            wx_friend.SetSiteUrl(view_url);
            wx_friend.SetUrl(view_url);
            wx_friend.SetComment("描述");
            wx_friend.SetShareType(ContentType.Webpage);
            content.SetShareContentCustomize(PlatformType.WeChat, wx_friend);

            ShareContent qq_friend = new ShareContent();
            qq_friend.SetText("快来看看我在4Dweb里的精彩展示吧！");
            qq_friend.SetImageUrl(thumbnailUrl);
            qq_friend.SetTitle("4Dweb your models universe ");
            qq_friend.SetTitleUrl(view_url);
            qq_friend.SetSite("4Dweb");
            qq_friend.SetSiteUrl(view_url);
            qq_friend.SetUrl(view_url);
            qq_friend.SetComment("描述");
            qq_friend.SetShareType(ContentType.Webpage);
            content.SetShareContentCustomize(PlatformType.QQ, qq_friend);

            // The outcome of the chosen platform arrives in OnShareResultHandler, which Start
            // registered.
            ssdk.ShowPlatformList(null, content, 100, 100);
        }
        else {
            // This fallback has the same shape as above but uses the fixed homepage and logo for
            // both platforms.
            ShareContent content = new ShareContent();
            ShareContent wx_friend = new ShareContent();
            wx_friend.SetText("快来看看我在4Dweb里的精彩展示吧！");
            wx_friend.SetImageUrl("http://cdn.modelweb.example/4Dweb_Logo.png");
            wx_friend.SetTitle("4Dweb your models universe ");
            wx_friend.SetTitleUrl("http://www.modelweb.example/");
            wx_friend.SetSite("4Dweb");
            wx_friend.SetSiteUrl("http://www.modelweb.example/");
            wx_friend.SetUrl("http://www.modelweb.example/");
            wx_friend.SetComment("描述");
            wx_friend.SetShareType(ContentType.Webpage);
            content.SetShareContentCustomize(PlatformType.WeChat, wx_friend);

            ShareContent qq_friend = new ShareContent();
            qq_friend.SetText("快来看看我在4Dweb里的精彩展示吧！");
            qq_friend.SetImageUrl("http://cdn.modelweb.example/4Dweb_Logo.png");
            qq_friend.SetTitle("4Dweb your models universe ");
            qq_friend.SetTitleUrl("http://www.modelweb.example/");
            qq_friend.SetSite("4Dweb");
            qq_friend.SetSiteUrl("http://www.modelweb.example/");
            qq_friend.SetUrl("http://www.modelweb.example/");
            qq_friend.SetComment("描述");
            qq_friend.SetShareType(ContentType.Webpage);
            content.SetShareContentCustomize(PlatformType.QQ, qq_friend);

            ssdk.ShowPlatformList(null, content, 100, 100);
        }

    }
	/// <summary>
	/// 授权返回
	/// </summary>
	/// <param name="reqID">Req I.</param>
	/// <param name="state">State.</param>
	/// <param name="type">Type.</param>
	/// <param name="result">Result.</param>
	private void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type,Hashtable result)
	{
		// Every result handler here follows one pattern: Success prints a confirmation, Fail
		// prints the "stack" and "msg" entries of result, Cancel prints a notice, and any other
		// state prints nothing.
		if (state == ResponseState.Success) {
			print ("authorize success !" + "Platform :" + type);
		} else if (state == ResponseState.Fail) {
			print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
		} else if (state == ResponseState.Cancel) {
			print ("cancel !");
		}
	}


	/// <summary>
	/// 用户信息返回
	/// </summary>
	/// <param name="reqID">Req I.</param>
	/// <param name="state">State.</param>
	/// <param name="type">Type.</param>
	/// <param name="result">Result.</param>
	private void OnGetUserInfoResultHandler (int reqID, ResponseState state, PlatformType type,Hashtable result)
	{
		if (state == ResponseState.Success) {
			print ("get user info result :");
			// MiniJSON serialises the whole result table so the raw platform response shows up in
			// the log.
			print (MiniJSON.jsonEncode (result));
			print ("Get userInfo success !" + "Platform :" + type);
		} else if (state == ResponseState.Fail) {
			print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
		} else if (state == ResponseState.Cancel) {
			print ("cancel !");
		}
	}


	/// <summary>
	/// 分享返回
	/// </summary>
	/// <param name="reqID">Req I.</param>
	/// <param name="state">State.</param>
	/// <param name="type">Type.</param>
	/// <param name="result">Result.</param>
	void OnShareResultHandler (int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		// Receives the results of ShareScreenShot and ShareUrl through ssdk.shareHandler.
		if (state == ResponseState.Success) {
			print ("*************************** share successfully - share result :");
			print (MiniJSON.jsonEncode (result));
		} else if (state == ResponseState.Fail) {
			print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
		} else if (state == ResponseState.Cancel) {
			print ("cancel !");
		}
	}


	/// <summary>
	/// 用户关系返回
	/// </summary>
	/// <param name="reqID">Req I.</param>
	/// <param name="state">State.</param>
	/// <param name="type">Type.</param>
	/// <param name="result">Result.</param>
	private void OnGetFriendsResultHandler(int reqID, ResponseState state, PlatformType type,Hashtable result)
	{
		if (state == ResponseState.Success) {
			print ("get friend list result :");
			print (MiniJSON.jsonEncode (result));
		} else if (state == ResponseState.Fail) {
			print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
		} else if (state == ResponseState.Cancel) {
			print ("cancel !");
		}
	}


	/// <summary>
	/// 关注用户返回
	/// </summary>
	/// <param name="reqID">Req I.</param>
	/// <param name="state">State.</param>
	/// <param name="type">Type.</param>
	/// <param name="result">Result.</param>
	private void OnFollowFriendResultHandler(int reqID, ResponseState state, PlatformType type,Hashtable result)
	{
		if (state == ResponseState.Success) {
			// Unlike the other success branches, this one does not print the result table.
			print ("Follow friend successfully !");
		} else if (state == ResponseState.Fail) {
			print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
		} else if (state == ResponseState.Cancel) {
			print ("cancel !");
		}
	}
}
