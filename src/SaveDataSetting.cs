/*
 * Keeps a persistent XML registry of datasets in the app's persistent data folder: an objects root
 * holding dataSetName elements, each with a name and a type attribute. ReadXmlDataSet loads every
 * listed dataset through MultyLoadDataSet, or creates an empty registry on first run.
 * UpdateXmlDataSet renames a matching entry or appends a new one. WriteXmlDataSet rebuilds a whole
 * file from a dictionary, and DelectXml removes data.xml. Each method reassigns the shared static
 * path before using it.
 */
using Vuforia;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System;


public class SaveDataSetting
{

    /// <summary>
    /// Overwritten at the start of every method, so it only holds the location used by the most
    /// recent call.
    /// </summary>
    private static string path;

    /// <summary>
    /// 读取XML
    /// </summary>
    public static void ReadXmlDataSet()
    {
        path = UnityEngine.Application.persistentDataPath+"/data.xml";
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external resources such as DTDs or entities are not fetched while the
        // file loads.
        xmlDoc.XmlResolver = null;
        if (File.Exists(UnityEngine.Application.persistentDataPath+"/data.xml"))
        {
            xmlDoc.Load(UnityEngine.Application.persistentDataPath+"/data.xml");
            XmlNode xmlNode = xmlDoc.SelectSingleNode("objects");
            XmlNodeList xmlNodeList = xmlNode.ChildNodes;
            foreach (XmlElement element in xmlNodeList)
            {
                Debug.LogFormat(element.GetAttribute("name") + "   path" + path);
                MultyLoadDataSet multyLoadDataSet = new MultyLoadDataSet();
                // A type attribute containing 1, such as "1", loads from streaming assets. A value
                // like "0" loads from an absolute device path.
                if (element.GetAttribute("type").Contains("1"))
                {
                    multyLoadDataSet.StreamingAssetsPathLoadDataSet(element.GetAttribute("name"));

                }
                else
                {
                    multyLoadDataSet.DeviceApplictionPathLoadDataSet(element.GetAttribute("name"), VuforiaUnity.StorageType.STORAGE_ABSOLUTE);
                }

            }
        }
        else
        {
            // Creating an empty registry here lets later UpdateXmlDataSet calls succeed, since
            // that method returns false when data.xml is absent.
            XmlElement objects = xmlDoc.CreateElement("objects");
            xmlDoc.AppendChild(objects);
            xmlDoc.Save(path);
        }
    }

    /// <summary>
    /// 更新XML
    /// </summary>
    public static bool UpdateXmlDataSet(DatInfo dtinfo,string filename)
    {
        path = UnityEngine.Application.persistentDataPath+"/data.xml";
        if (File.Exists(path))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(path);
            XmlNode objects = xmlDoc.SelectSingleNode("objects");
            XmlNodeList xmlNodeList= xmlDoc.SelectSingleNode("objects").ChildNodes;
            Debug.LogFormat("ddd {0}",filename);
            foreach (XmlElement dataSetName in xmlNodeList)
            {
                // This is a substring test, so filename "cat" also matches "wildcat". Only the
                // first match is renamed, and its type is left unchanged.
                if (dataSetName.GetAttribute("name").Contains(filename))
                {

                    dataSetName.SetAttribute("name", dtinfo.datName);
                    xmlDoc.Save(path);
                    return true;
                }
            }
            Debug.LogFormat("aaaa {0}", filename);
            // When no entry matches, a new one is appended with type "1" if dtinfo.type is 1 and
            // "0" otherwise.
            XmlElement datasetName = xmlDoc.CreateElement("dataSetName");
            datasetName.SetAttribute("name", dtinfo.datName);
            if (dtinfo.type == 1)
            {
                datasetName.SetAttribute("type", "1");
            }

            else
            {
                datasetName.SetAttribute("type", "0");
            }

                objects.AppendChild(datasetName);

                xmlDoc.Save(path);
                return true;
        }
        else {
            // This happens only when data.xml does not exist yet.
            return false;
        }
    }

    /// <summary>
    /// 写入XML
    /// </summary>
    public static void WriteXmlDataSet(Dictionary<string, DatInfo> dataSet_list, string file_name)
    {
        // The target is any file_name in the persistent folder, not necessarily data.xml.
        path = UnityEngine.Application.persistentDataPath+"/"+file_name;

        if (File.Exists(path))
        {
            // The old file is deleted first, so the result contains only the dictionary's values;
            // the keys are ignored.
            File.Delete(path);
        }

        XmlDocument xmlDoc = new XmlDocument();

        XmlElement objects = xmlDoc.CreateElement("objects");

        // An empty dictionary still produces a file with an empty objects root.
        if (dataSet_list.Count != 0)
        {
            Debug.LogFormat("************************ {0}", path);
            foreach (KeyValuePair<string, DatInfo> item in dataSet_list)
            {
                XmlElement DataSetName = xmlDoc.CreateElement("dataSetName");
                DataSetName.SetAttribute("name", item.Value.datName);
                if (item.Value.type == 1)
                {
                    DataSetName.SetAttribute("type", "1");
                }
                else {
                    DataSetName.SetAttribute("type", "0");
                }
                objects.AppendChild(DataSetName);
            }
        }
        xmlDoc.AppendChild(objects);
        xmlDoc.Save(path);
    }

    /// <summary>
    /// 删除文件
    /// </summary>
    public static void DelectXml()
    {
        // Once deleted, the next ReadXmlDataSet call recreates an empty registry.
        path = UnityEngine.Application.persistentDataPath + "/data.xml";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
