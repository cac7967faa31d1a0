/*
 * Parses JSON text into lists of Item records and caches them per page and as one running list. A
 * FourDwebItem constructor stores an optional callback, then parses at once and invokes the
 * callback after its loop. One of its parsers also records the reported total in
 * GloabalDataManager.dagwWebCount. DwebDataContain.ReadNetData files each parsed page by index and
 * appends its items under consecutive keys.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;
using System.Text;
/// <summary>
/// 获取到的数据缓存
/// </summary>
public class DwebDataContain
{
    /// <summary>
    /// Next key for totalItemList. It keeps counting across pages, so page 0 with 3 items fills
    /// keys 0 to 2 and a following page with 2 items fills 3 and 4.
    /// </summary>
    private int markIndex;
    public Dictionary<int, Item> totalItemList = new Dictionary<int, Item>();
    public Dictionary<int, FourDwebItem> dic_pageData = new Dictionary<int, FourDwebItem>();
    public void ReadNetData(FourDwebItem item, Action callback, int pageIndex)
    {
        // Dictionary.Add throws ArgumentException for a pageIndex already stored, before any of
        // its items are added.
        dic_pageData.Add(pageIndex, item);
        for (int i = 0; i < item.item_list.Count; i++)
        {
            totalItemList.Add(markIndex, item.item_list[i]);
            markIndex++;
        }
    }
}

public class FourDwebItem
{
    public List<Item> item_list = new List<Item>();
    public FourDwebItem(string webText, Action call)
    {
        // Set before parsing because each parser invokes _callback as its last step.
        this._callback = call;
        ProcessingTypeWebText(webText);
    }
    /// <summary>
    /// Passing the extra bool selects the parser that also drops items with an empty modeluuid.
    /// </summary>
    public FourDwebItem(string webText, Action call, bool dropWithoutUuid)
    {
        this._callback = call;
        ProcessingTypeWebTextNew(webText);
    }

    private void ProcessingWebText(string webText)
    { 
        string str = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(webText));
        Debug.LogFormat("nn {0}",str);
        JsonReader reader = new JsonReader(str);
        JsonData jsonData = JsonMapper.ToObject(reader);
        // Expects a top-level JSON array; int.Parse throws FormatException if a count is not an
        // integer.
        for (int i = 0; i < jsonData.Count; i++)
        {
            Item item = new Item();
            int littleLikeCount = int.Parse(jsonData[i]["likeCount"].ToString());
            int littleViewCount = int.Parse(jsonData[i]["viewCount"].ToString());
            item.likeCount = littleLikeCount;
            item.viewCount = littleViewCount;
            item.u3d_downLoad_url = jsonData[i]["u3d_android"].ToString();
            item.thumbnail_url = jsonData[i]["thumbnail"].ToString();
            item.userName = jsonData[i]["userName"].ToString();
            item.modelName =unicodeJS(jsonData[i]["modelName"].ToString());
            item_list.Add(item);
        }
    }

    private void ProcessingTypeWebText(string webText)
    {
        Debug.LogFormat("0000000000000000000000000000000000000000000000000000");
        string str = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(webText));
        Debug.LogFormat("nn {0}", str);
        JsonReader reader = new JsonReader(str);
        JsonData jsonData = JsonMapper.ToObject(reader);
        // Expects an object holding a model array and a count. A count of 0 leaves any earlier
        // entry for the current model type untouched, and any other value replaces it.
        JsonData data = jsonData["model"];
        JsonData countJD = jsonData["count"];
        int counti = int.Parse(countJD.ToString());
        if (counti != 0)
        {
            if (GloabalDataManager.dagwWebCount.ContainsKey(GloabalDataManager.valroviaModelType.ToString()))
            {
                GloabalDataManager.dagwWebCount[GloabalDataManager.valroviaModelType.ToString()] = counti;
            }
            else
            {
                GloabalDataManager.dagwWebCount.Add(GloabalDataManager.valroviaModelType.ToString(), counti);
            }

        }
        for (int i = 0; i < data.Count; i++)
        {
            Item item = new Item();
            // Counts are parsed before the empty-URL check, so a bad count throws even for an item
            // that would be skipped.
            int littleLikeCount = int.Parse(data[i]["modelLikeCount"].ToString());
            int littleViewCount = int.Parse(data[i]["modelviewCount"].ToString());
            item.likeCount = littleLikeCount;
            item.viewCount = littleViewCount;
            if (data[i]["modelArQrCodeUrl"].ToString() == string.Empty)
            {
                continue;
            }
            item.u3d_downLoad_url = data[i]["modelArQrCodeUrl"].ToString();
            string zipUUID = ToolSingleManager.SplitStrValue("http://models.example/AR/", "/", data[i]["modelArQrCodeUrl"].ToString());
            // The SplitStrValue result fills both slots of the thumbnail path. The timestamp query
            // changes every second, so the same model gets a different thumbnail URL on a later
            // parse.
            item.thumbnail_url = "http://models.example/AR/" + zipUUID + "/QRCode/" + zipUUID + "_small.png?" + System.DateTime.Now.ToString("yyyyMMddHHmmss");

            item.userName = data[i]["author"].ToString();
            item.modelName = data[i]["modelTitle"].ToString();
            item.authorPic_url = data[i]["authorHeadUrl"].ToString();
            item_list.Add(item);
        }
        // Runs once after the loop, even when every item was skipped or the array is empty.
        if (_callback != null)
        {
            _callback();
        }
    }

    private void ProcessingTypeWebTextNew(string webText)
    {
        string str = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(webText));
        JsonReader reader = new JsonReader(str);
        JsonData jsonData = JsonMapper.ToObject(reader);
        JsonData data = jsonData["model"];
        JsonData countJD = jsonData["count"];
        for (int i = 0; i < data.Count; i++)
        {
            Item item = new Item();
            int littleLikeCount = int.Parse(data[i]["modelLikeCount"].ToString());
            int littleViewCount = int.Parse(data[i]["modelviewCount"].ToString());       
            item.likeCount = littleLikeCount;
            item.viewCount = littleViewCount;

            if (data[i]["modelArQrCodeUrl"].ToString() == string.Empty)
            {
                Debug.Log("modelArQrCodeUrl is null");
                continue;
            }
            item.u3d_downLoad_url = data[i]["modelArQrCodeUrl"].ToString();

            string zipUUID = ToolSingleManager.SplitStrValue("http://models.example/AR/", "/", data[i]["modelArQrCodeUrl"].ToString());
            item.thumbnail_url = "http://models.example/AR/" + zipUUID + "/QRCode/" + zipUUID + "_small.png?" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
            item.userName = data[i]["author"].ToString();
            // Checked after several fields are filled, but a skipped item is simply discarded.
            if (data[i]["modeluuid"].ToString() == string.Empty)
            {
                continue;
            }
            item.uIdHash = data[i]["modeluuid"].ToString();
            item.modelName = data[i]["modelTitle"].ToString();
            item.authorPic_url = data[i]["authorHeadUrl"].ToString();
            item_list.Add(item);
        }
        if (_callback != null)
        {
            _callback();
        }
    }

    //matches for string "\u" and replace the following stuff with its actual unicode character
    string unicodeJS(string str)
    {
        string tmp = string.Empty;
        if (!string.IsNullOrEmpty(str) && str.Contains("\\u"))
        {
            string[] elements = str.Replace("\\", string.Empty).Split('u');
            try
            {
                for (int i = 1; i < elements.Length; i++)
                    tmp += ((char)int.Parse(elements[i], System.Globalization.NumberStyles.HexNumber));
            }
            catch (FormatException ex)
            {
                // If a piece is not hex, the result is the exception message instead of text.
                tmp = ex.Message;
            }
        }
        else
        {
            return str;
        }
        return tmp;
    }
   private Action   _callback;
}
