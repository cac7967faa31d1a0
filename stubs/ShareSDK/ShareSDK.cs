// Stand-in for the ShareSDK and ShareREC services (sharing and screen recording on the device):
// they keep what they are given and log it. ShowPlatformList answers the share handler with
// Cancel, as a user who picks no platform; ShareREC is available when the "sharerec_available"
// setting is true, its recorder fires its handlers, and ShowShare logs the share screen.
using System;
using System.Collections;
using System.Linq;
using Stubs;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { Unknown = 0, SinaWeibo = 1, TencentWeibo = 2, QZone = 6, WeChat = 22, WeChatMoments = 23, WeChatFavorites = 37, QQ = 24, Any = 99 }
    public enum ResponseState { Begin = 0, Success = 1, Fail = 2, Cancel = 3, BeginUPLoad = 7 }

    public static class ContentType
    {
        public const int Auto = 0, Text = 1, Image = 2, Webpage = 4, Music = 5, Video = 6, App = 7, File = 8, Emoji = 9;
    }

    public class ShareContent
    {
        readonly Hashtable m_Content = new Hashtable();
        readonly Hashtable m_Custom = new Hashtable();
        public Hashtable GetContent() { return m_Content; }
        public ShareContent GetCustomContent(PlatformType platform) { return m_Custom[platform] as ShareContent; }
        public void SetText(string text) { m_Content["text"] = text; }
        public void SetImagePath(string path) { m_Content["imagePath"] = path; }
        public void SetImageUrl(string url) { m_Content["imageUrl"] = url; }
        public void SetTitle(string title) { m_Content["title"] = title; }
        public void SetTitleUrl(string url) { m_Content["titleUrl"] = url; }
        public void SetSite(string site) { m_Content["site"] = site; }
        public void SetSiteUrl(string url) { m_Content["siteUrl"] = url; }
        public void SetUrl(string url) { m_Content["url"] = url; }
        public void SetComment(string comment) { m_Content["comment"] = comment; }
        public void SetShareType(int type) { m_Content["shareType"] = type; }
        public void SetShareContentCustomize(PlatformType platform, ShareContent content) { m_Custom[platform] = content; }
        public override string ToString()
        {
            var custom = m_Custom.Keys.Cast<PlatformType>().OrderBy(p => p).Select(p => p + "=" + MiniJSON.jsonEncode(((ShareContent)m_Custom[p]).m_Content));
            return MiniJSON.jsonEncode(m_Content) + string.Concat(custom.Select(c => " " + c));
        }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);
        public EventHandler authHandler, shareHandler, showUserHandler, getFriendsHandler, followFriendHandler;
        int m_ReqId;
        public ShareContent LastShown { get; private set; }

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            LastShown = content;
            Debug.Log("[ShareSDK] platform list: " + content);
            int id = ++m_ReqId;
            // In this stub the handler runs at once, inside this call and before the id is
            // returned, always with Cancel and no data; in ShareSDK it arrives later, after the
            // user acts on the platform menu.
            shareHandler?.Invoke(id, ResponseState.Cancel, PlatformType.Unknown, null);
            return id;
        }
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json) { return LitJson.JsonMapper.ToJson(json); }
    }
}

namespace cn.sharerec
{
    public class MP4
    {
        readonly string m_Path;
        public MP4(string path) { m_Path = path; }
        public string getLocalPath() { return m_Path; }
    }

    public static class ShareREC
    {
        public delegate void OnRecorderStarted();
        public delegate void OnRecorderStopped();
        public delegate void OnReturnFromShare();
        public delegate void OnPlatformSelected(string name, MP4 mp4);
        public static OnRecorderStarted OnRecorderStartedHandler;
        public static OnRecorderStopped OnRecorderStoppedHandler;
        public static OnReturnFromShare OnReturnFromShareHandler;
        public static OnPlatformSelected OnPlatformSelectedHandler;
        public static bool IsRecording { get; private set; }
        public static string Text { get; private set; }
        public static readonly Hashtable CustomAttrs = new Hashtable();

        /// <summary>
        /// In this stub availability comes only from the sharerec_available setting and is false
        /// when that setting is unset; ShareREC reports whether the device can record.
        /// </summary>
        public static bool IsAvailable() { return Settings.GetBool("sharerec_available", false); }
        public static void StartRecorder()
        {
            // Nothing is recorded in this stub: only the flag is set and the started handler runs
            // at once, whereas ShareREC captures the screen.
            IsRecording = true;
            Debug.Log("[ShareREC] start recorder");
            OnRecorderStartedHandler?.Invoke();
        }
        public static void StopRecorder()
        {
            Debug.Log("[ShareREC] stop recorder");
            if (!IsRecording) return;
            IsRecording = false;
            OnRecorderStoppedHandler?.Invoke();
        }
        public static void SetText(string text) { Text = text; }
        public static void AddCustomAttr(string key, string value) { CustomAttrs[key] = value; }
        public static void AddCustomPlatform(string name) { Debug.Log("[ShareREC] custom platform " + name); }
        public static void ShowShare()
        {
            Debug.Log("[ShareREC] share screen: " + Text + " " + LitJson.JsonMapper.ToJson(CustomAttrs));
            // No share screen appears in this stub: the return handler runs at once and no
            // platform is ever selected, whereas ShareREC first shows its share screen to the
            // user.
            OnReturnFromShareHandler?.Invoke();
        }
    }
}
