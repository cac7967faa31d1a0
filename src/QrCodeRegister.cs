/*
 * Waits until Update has picked up the VuforiaController singleton, then registers the serialized
 * QR handler with it once.
 */
using System.Collections;
using TinyTeam.UI;
using UnityEngine;
using Vuforia;

public class QrCodeRegister : MonoBehaviour
{
    [SerializeField]
    private QRCodeTrackableEventHandler qh;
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
            // Checks once per frame end; the coroutine ends after registration, so the handler is
            // registered only once.
            yield return Yielders.endOfFrame;
            if (this.subjecter != null)
            {
                break;
            }
        }
        this.subjecter.RegisterQRcode(this.qh);
    }
}
