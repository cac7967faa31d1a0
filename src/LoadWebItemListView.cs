/*
 * Downloads a thumbnail with WWW inside a coroutine and, on success, wraps the texture in a sprite
 * assigned to the image field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 网络模型列表条目的缩略图加载
/// </summary>
public class LoadWebItemListView : MonoBehaviour
{
    private Image image;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// 下载缩略图并设置到图片上
    /// </summary>
    IEnumerator Load(string thumb_url)
    {
        WWW www = new WWW(thumb_url);
        yield return www;
        // On a download error nothing is assigned, so the image keeps its current sprite.
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            // The rect spans the whole texture and the pivot (0.5, 0.5) is its centre.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            image.sprite = sprite;
        }
    }
}
