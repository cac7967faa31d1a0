/*
 * Handles tracking changes of the QR-code target and moves a shared model between its start
 * position and a view centred on the camera. When the target is found it shows child renderers and
 * colliders, sets the catch flags, moves any existing QR model to its start position and calls
 * ReFoundImgTarget. When the target is lost it hides the children, and if a model had been caught
 * it moves the model to the camera centre and starts a 0.2-second timer. The timer calls
 * LoseTargetSetArCamera unless a found event comes first.
 */
namespace Vuforia
{
    using System.Collections;
    using TinyTeam.DownloadAsset;
    using TinyTeam.UI;
    using UnityEngine;

    public class QRCodeTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        /// <summary>
        /// Gate for isCatchQRImag: a found event sets isCatchQRImag true only while this is true,
        /// and every lost event clears it.
        /// </summary>
        public static bool IsOpenRecogniseQRImg = true;
        public static bool isCatchQRImag = false;
        /// <summary>
        /// Set on a found event only when a QR model exists, and cleared by the next lost event, so
        /// the move to the camera centre and the timer run once per catch.
        /// </summary>
        public static bool isCatchModle = false;
        private TrackableBehaviour mTrackableBehaviour;

        private void Start()
        {
            this.mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (this.mTrackableBehaviour)
            {
                this.mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void OnTrackingLost()
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            Collider[] colliders = GetComponentsInChildren<Collider>(true);
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = false;
            }
            foreach (Collider collider in colliders)
            {
                collider.enabled = false;
            }
            if (isCatchModle)
            {
                isCatchModle = false;
                if (GloabalDataManager.instance_Qr_code_GO != null || GloabalDataManager.instance_Qr_Track_GO != null)
                {
                    ShowModleController showModleController;
                    // When both models exist, the QR-code model is used rather than the track
                    // model, in both found and lost.
                    if (GloabalDataManager.instance_Qr_code_GO != null)
                    {
                        showModleController = GloabalDataManager.instance_Qr_code_GO.GetComponent<ShowModleController>();
                    }
                    else
                    {
                        showModleController = GloabalDataManager.instance_Qr_Track_GO.GetComponent<ShowModleController>();
                    }
                    showModleController.MoveModleToCameraCenterView();
                }
                // Unity cannot start a coroutine on an inactive GameObject, so the timer starts
                // only while this one is active.
                if (gameObject.activeSelf)
                {
                    // The coroutine is started by name so that OnDestroy and OnDisable can stop it
                    // by the same name.
                    StartCoroutine("TimeCalculatelose");
                }
            }
            isCatchQRImag = false;
            if (VuforiaController.Instance != null)
            {
                VuforiaController.Instance.DownLoadingSetCameraPos();
            }
            Debug.LogFormat("this name {0} gameobejct is lose", gameObject.name);
        }

        public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                this.OnTrackingFound();
            }
            else
            {
                this.OnTrackingLost();
            }
        }

        private void OnDestroy()
        {
            // Stopping here means a pending timer never reaches LoseTargetSetArCamera once this
            // object is destroyed.
            StopCoroutine("TimeCalculatelose");
        }

        private void OnDisable()
        {
            // Disabling the object also cancels a pending timer, so the camera is not reset.
            StopCoroutine("TimeCalculatelose");
        }

        public void OnTrackingFound()
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            Collider[] colliders = GetComponentsInChildren<Collider>(true);
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = true;
            }
            foreach (Collider collider in colliders)
            {
                collider.enabled = true;
            }
            if (IsOpenRecogniseQRImg)
            {
                isCatchQRImag = true;
            }
            if ((GloabalDataManager.instance_Qr_code_GO != null) || (GloabalDataManager.instance_Qr_Track_GO != null))
            {
                ShowModleController showModleController;
                if (GloabalDataManager.instance_Qr_code_GO != null)
                {
                    showModleController = GloabalDataManager.instance_Qr_code_GO.GetComponent<ShowModleController>();
                }
                else
                {
                    showModleController = GloabalDataManager.instance_Qr_Track_GO.GetComponent<ShowModleController>();
                }
                isCatchModle = true;
                // Setting this flag makes a running lose timer quit at its next check without
                // resetting the camera.
                GloabalDataManager.isCatchQrImagOrTargetImg = true;
                showModleController.MoveModleToStartPos();
            }
            VuforiaController.Instance.ReFoundImgTarget();
            Debug.LogFormat("this name {0} gameobejct is found", gameObject.name);
        }

        private IEnumerator TimeCalculatelose()
        {
            // The countdown is in seconds of frame time. At 60 frames per second it lasts about 12
            // frames, because 0.2 / (1/60) = 12. The shared flag is cleared first, so only a found
            // event after the timer starts can cancel it.
            float mark_time = 0.2f;
            GloabalDataManager.isCatchQrImagOrTargetImg = false;
            while (true)
            {
                yield return Yielders.endOfFrame;
                mark_time -= Time.deltaTime;
                if (GloabalDataManager.isCatchQrImagOrTargetImg)
                {
                    break;
                }
                if (mark_time < 0f)
                {
                    VuforiaController.Instance.LoseTargetSetArCamera();
                    break;
                }
            }
        }
    }
}
