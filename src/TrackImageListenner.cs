/*
 * Registers this image target with the VuforiaController singleton once Update has found it,
 * checking once per frame end. The controller can then switch tracking of this image off and on
 * through the two public methods.
 */
using System.Collections;
using UnityEngine;
using Vuforia;

public class TrackImageListenner : MonoBehaviour
{
    private VuforiaController subjecter;

    void Start()
    {
        StartCoroutine(this.DelayRegist());
    }

    void Update()
    {
        if (VuforiaController.Instance != null)
        {
            this.subjecter = VuforiaController.Instance;
        }
    }

    private IEnumerator DelayRegist()
    {
        while (true)
        {
            yield return Yielders.endOfFrame;
            if (this.subjecter != null)
            {
                break;
            }
        }
        Debug.LogFormat("************** track img name {0}", gameObject.name);
        this.subjecter.RegistListener(this);
    }

    /// <summary>
    /// Disables the ImageTargetBehaviour and then hides the GameObject, calling SetActive only when
    /// the object is still active.
    /// </summary>
    public void CancelTrackImageFunc()
    {
        gameObject.GetComponent<ImageTargetBehaviour>().enabled = false;
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reverses CancelTrackImageFunc: enables the ImageTargetBehaviour and shows the GameObject,
    /// calling SetActive only when it is hidden.
    /// </summary>
    public void ReTrackImageFunc()
    {
        gameObject.GetComponent<ImageTargetBehaviour>().enabled = true;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }
}
