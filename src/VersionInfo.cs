/*
 * Fetches an XML version descriptor from a URL on construction and copies the text of its known
 * child elements into string properties. Any exception during loading or parsing is swallowed,
 * leaving the values not yet read as null, and the result is logged either way.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml;

public class VersionInfo {

    #region 字段
    private string _version;
    private string _apkSize;
    private string _updateTime;
    private string _updateValue;
    private string _androidUrl;
    private string _iosUrl;
    #endregion

    public VersionInfo(string xmlUrl)
    {
        // Appends a yyyyMMddHHmmss stamp as the query string so that each fetch uses a distinct
        // URL.
        string url = xmlUrl + "?" + DateTime.Now.ToString("yyyyMMddHHmmss");
        XmlDocument doc = new XmlDocument();
        try
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            using (XmlReader reader = XmlReader.Create(url, settings))
            {
                doc.Load(reader);
            }
            // Expects a root element named version; if it is missing, SelectSingleNode returns
            // null and the resulting exception ends in the catch.
            XmlNodeList nodeList = doc.SelectSingleNode("version").ChildNodes;
            // The XmlElement cast throws on comment or text children, which stops the loop with
            // the fields read so far; a repeated element name keeps its last value.
            foreach (XmlElement xe in nodeList)
            {
                if (xe.Name == "versionNumber")
                {
                    _version = xe.InnerText;
                }
                if (xe.Name == "apkSize")
                {
                    _apkSize = xe.InnerText;
                }
                if (xe.Name == "updateTime")
                {
                    _updateTime = xe.InnerText;
                }
                if (xe.Name == "updateValue")
                {
                    _updateValue = xe.InnerText;
                }
                if (xe.Name == "androidUrl")
                {
                    // Only the Android URL gets the same timestamp suffix.
                    _androidUrl = xe.InnerText + "?" + DateTime.Now.ToString("yyyyMMddHHmmss");
                }
                if (xe.Name == "iosUrl")
                {
                    _iosUrl = xe.InnerText;
                }
            }
        }
        catch (Exception ex)
        {
        }
        Debug.LogFormat("version number  {0} apkSize  {1}  updateTime  {2}  updateValue  {3}  androidUrl{4} iosUrl{5}",
            _version, _apkSize, _updateTime, _updateValue, _androidUrl, _iosUrl);
    }

    #region 属性

    public string version
    {
        get { return _version; }
        set { _version = value; }
    }

    public string apkSize
    {
        get { return _apkSize; }
        set { _apkSize = value; }
    }

    public string updateTime
    {
        get { return _updateTime; }
        set { _updateTime = value; }
    }

    public string updateValue
    {
        get { return _updateValue; }
        set { _updateValue = value; }
    }

    public string androidUrl
    {
        get { return _androidUrl; }
        set { _androidUrl = value; }
    }

    public string iosUrl
    {
        get { return _iosUrl; }
        set { _iosUrl = value; }
    }

    #endregion
}
