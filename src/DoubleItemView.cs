/*
 * Fills one recycled row of an infinite scroll list with two item slots. Reload maps the row index
 * to a pair of item indices, cancels any work left from the row's previous use and starts
 * DelayLoadData. That coroutine may ask HomeView for another page, then polls HomeView's
 * totalItemList until both items are present. It then points each slot's ItemLoader at its item
 * and thumbnail folder and starts the downloads. The folder comes from the global model type, and
 * tempData carries the indices into the coroutine.
 */
using OneP.InfinityScrollView;
using System.Collections;
using UnityEngine;

public class DoubleItemView : InfinityBaseItem
{
    public GameObject item01;
    public GameObject item02;

    public override void Reload(InfinityScrollView infinity, int _index)
    {
        base.Reload(infinity, _index);
        // Row n shows items 2n and 2n+1, so row 3 yields items 6 and 7.
        int item01Index = (_index * 2);
        int item02Index = item01Index + 1;

        item01.gameObject.name = item01Index.ToString();
        item02.gameObject.name = item02Index.ToString();

        // The arguments go in the order row, second item, first item, so a_curr holds the left
        // slot and a_next the right.
        tempData data = new tempData(_index, item02Index, item01Index);
        // Rows are reused while scrolling, so this drops the wait and any downloads still running
        // for the row's old items, since those coroutines were also started on this component.
        StopAllCoroutines();
        StartCoroutine("DelayLoadData", data);
    }

    IEnumerator DelayLoadData(tempData data)
    {
        // A plain number makes the coroutine resume on the next frame, not after 0.1 seconds.
        yield return 0.1f;
        ChectLoadNextData(data._index);
        // Polls every 0.1 seconds with no time limit until both items have arrived.
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (GarlaLia.HomeView.Instance != null)
            {
                if (GarlaLia.HomeView.Instance.GetWebDataContain != null)
                {
                    if (GarlaLia.HomeView.Instance.GetWebDataContain.totalItemList.ContainsKey(data.a_next) &&
                         GarlaLia.HomeView.Instance.GetWebDataContain.totalItemList.ContainsKey(data.a_curr))
                    {
                        break;
                    }
                }
            }
        }
        Item headI = GarlaLia.HomeView.Instance.GetWebDataContain.totalItemList[data.a_curr];
        Item endI = GarlaLia.HomeView.Instance.GetWebDataContain.totalItemList[data.a_next];
        ItemLoader head_cs = item01.GetComponent<ItemLoader>();
        ItemLoader end_cs = item02.GetComponent<ItemLoader>();
        head_cs._index = data.a_curr;
        end_cs._index = data.a_next;
        head_cs.SavePath = getModelTypeDirectoryName();
        end_cs.SavePath = getModelTypeDirectoryName();
        head_cs.stopDown();
        StartCoroutine(head_cs.DownLoadingInfo(headI));
        end_cs.stopDown();
        StartCoroutine(end_cs.DownLoadingInfo(endI));
    }
    
    void ChectLoadNextData(int index)
    {       
        // Every sixth row after the first requests a page: row 12 asks for page 2, and row 0 asks
        // for nothing.
        if (index > 0 && index%6 == 0 )
        {
            int loadPage = index / 6;
            GarlaLia.HomeView.Instance.ReceiveDataLoading(loadPage);
        }
    }

    /// <summary>
    /// Builds persistentDataPath/Thumbnails/&lt;type&gt;/ for the current model type, and an
    /// unlisted type yields the literal "Null".
    /// </summary>
    private string getModelTypeDirectoryName()
    {
        ValroviaModelType thisType = GloabalDataManager.valroviaModelType;
        switch (thisType)
        {
            case ValroviaModelType.All:
            {
                    string lastDirectory = Application.persistentDataPath + "/Thumbnails/" + "All" + "/";
                    return lastDirectory;
            }
            case ValroviaModelType.Cultural_Relic:
            {
                string lastDirectory = Application.persistentDataPath + "/Thumbnails/" + "Cultural_Relic" + "/";
                return lastDirectory;
            }
            case ValroviaModelType.Game:
            {
                string lastDirectory = Application.persistentDataPath + "/Thumbnails/" + "Game" + "/";
                return lastDirectory;
            }
            case ValroviaModelType.Buildings:
            {
                string lastDirectory = Application.persistentDataPath + "/Thumbnails/" + "Buildings" + "/";
                return lastDirectory;
            }
            case ValroviaModelType.Portrait:
            {
                string lastDirectory = Application.persistentDataPath + "/Thumbnails/" + "Portrait" + "/";
                return lastDirectory;
            }
            case ValroviaModelType.Furniture:
            {
                string lastDirectory = Application.persistentDataPath + "/Thumbnails/" + "Furniture" + "/";
                return lastDirectory;
            }
            case ValroviaModelType.Other:
            {
                string lastDirectory = Application.persistentDataPath + "/Thumbnails/" + "Other" + "/";
                return lastDirectory;
            }
            default :
            {
                string lastDirectory = "Null";
                return lastDirectory;
            }
        }
    }
}

/// <summary>
/// Bundles the row index and both item indices into one object, because the string form of
/// StartCoroutine passes only a single argument.
/// </summary>
public class tempData
{
    public int _index;
    public int a_next;
    public int a_curr;

    public tempData(int _index,int a_next,int a_curr)
    {
        this._index = _index;
        this.a_next = a_next;
        this.a_curr = a_curr;
    }
}
