/*
 * Loads a Vuforia image-target data set, either by name through the single-argument Load overload
 * or from a file path with a given storage type, and makes it the active set of the ObjectTracker.
 * Both loaders run the same steps: create a set on the tracker, load it, stop the tracker,
 * activate the set, add handler components to its trackables, restart the tracker, then invoke the
 * optional callback. A failed load destroys the new set and logs an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vuforia;

public class MultyLoadDataSet
{
    /// <summary>
    /// Invoked only after a successful load, once the tracker is running again; it is skipped when
    /// null.
    /// </summary>
    public Action LoadDataSetCallbackAction;

    public void StreamingAssetsPathLoadDataSet(string dataSetName)
    {
        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        DataSet set = tracker.CreateDataSet();
        if (set.Load(dataSetName))
        {
            // Activation and component setup happen while the tracker is stopped, and tracking
            // resumes only after both are done.
            tracker.Stop();
            tracker.ActivateDataSet(set);
            this.AttachContentToTrackables(set);
            tracker.Start();
            if (this.LoadDataSetCallbackAction != null)
            {
                this.LoadDataSetCallbackAction();
            }
        }
        else
        {
            tracker.DestroyDataSet(set, false);
            Debug.LogErrorFormat("Path : {0}  dataSet Name {1}  is Null", Application.streamingAssetsPath, dataSetName);
        }
    }

    public void DeviceApplictionPathLoadDataSet(string data_set_path, VuforiaUnity.StorageType storageType)
    {
        // The file is checked before any tracker call, so a missing file creates no data set and
        // only logs a plain message.
        FileInfo info = new FileInfo(data_set_path);
        if (info.Exists)
        {
            ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            DataSet set = tracker.CreateDataSet();
            if (set.Load(data_set_path, storageType))
            {
                tracker.Stop();
                tracker.ActivateDataSet(set);
                this.AttachContentToTrackables(set);
                tracker.Start();
                if (this.LoadDataSetCallbackAction != null)
                {
                    this.LoadDataSetCallbackAction();
                }
            }
            else
            {
                tracker.DestroyDataSet(set, false);
                Debug.LogErrorFormat("Path : {0}  dataSet Name {1}  is Null", Application.streamingAssetsPath, data_set_path);
            }
        }
        else
        {
            Debug.LogFormat("dat file is not exit {0}", data_set_path);
        }
    }

    /// <summary>
    /// Walks every trackable behaviour the state manager knows and handles only those whose
    /// trackable belongs to the given set. Each component is added only when it is absent, so
    /// loading the same set again adds no duplicates.
    /// </summary>
    private void AttachContentToTrackables(DataSet dataSet)
    {
        IEnumerable<TrackableBehaviour> trackableBehaviours = TrackerManager.Instance.GetStateManager().GetTrackableBehaviours();
        foreach (TrackableBehaviour current in trackableBehaviours)
        {
            if (dataSet.Contains(current.Trackable))
            {
                GameObject targetObj = current.gameObject;
                // Renames the GameObject to the trackable's name, which is the name that
                // TrackImageListenner logs when it registers.
                targetObj.name = current.TrackableName;
                if (targetObj.GetComponent<MelroliaImageTrackableEventHandler>() == null)
                {
                    targetObj.AddComponent<MelroliaImageTrackableEventHandler>();
                }
                if (targetObj.GetComponent<TurnOffBehaviour>() == null)
                {
                    targetObj.AddComponent<TurnOffBehaviour>();
                }
                if (targetObj.GetComponent<TrackImageListenner>() == null)
                {
                    targetObj.AddComponent<TrackImageListenner>();
                }
            }
        }
    }
}
