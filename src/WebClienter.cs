/*
 * Downloads a URL synchronously and returns the body decoded as UTF-8, or an empty string when a
 * WebException occurs.
 */
using UnityEngine;
using System.Net;
using System.Text;


public class WebClienter : MonoBehaviour
{
    private WebClient _client;
    
    public string WebHtmlValue(string url,ValroviaModelType type)
    {
        _client = new WebClient();
        _client.DownloadDataCompleted += DownLoadDataCompleted;
        try
        {
            // Blocks the calling thread until the download ends; exception types other than
            // WebException propagate to the caller.
            byte[] buffer= _client.DownloadData(url);
            string htmlValue = Encoding.UTF8.GetString(buffer);
            _client.Dispose();
            _client = null;
            return htmlValue;

        }
        catch (WebException ex)
        {
        }
        _client.CancelAsync();
        _client.Dispose();
        _client = null;
        Resources.UnloadUnusedAssets();
        return string.Empty;
    }
    private void DownLoadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
    {
        Debug.LogFormat("DownLoadDataCompleted /{0}  /{1}   /{2}   /{3}",e.UserState,e.Cancelled,e.Error,e.Result);
    }
}
