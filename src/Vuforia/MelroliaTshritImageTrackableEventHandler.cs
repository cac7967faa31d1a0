/*
 * Reacts to tracking changes of a shirt image target. When the target is found it shows child
 * renderers and colliders, may start an asset bundle download chosen by the shirt type, shows an
 * already loaded shirt model again when its name matches this target, closes the scan-line tip
 * page and sets the catch flag. When the target is lost it only hides the children. Both flags are
 * static, so one shirt's download blocks downloads for every other shirt target.
 */
namespace Vuforia
{
    using TinyTeam.UI;
    using UnityEngine;

    public class MelroliaTshritImageTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        /// <summary>
        /// Set true on every found event; this class never clears it.
        /// </summary>
        public static bool isCatchTshrit = false;
        private TrackableBehaviour mTrackableBehaviour;
        /// <summary>
        /// Read by OnTrackingFound before it starts a download. This class only ever clears it.
        /// </summary>
        public static bool isCanRecongnizeTshritImg = true;
        /// <summary>
        /// Set per target; it selects the bundle base name in DownloadingTshritBundle.
        /// </summary>
        public TShritTypeName tshrit_Type;

        /// <summary>
        /// Maps the shirt type to a bundle base name. Drum_Black_T, Drum_White_T, LuckyCat_T,
        /// Wofl_T and any value not listed start no download and leave the flag set. Example:
        /// IronMan_Black_T maps to "ironman_b_t".
        /// </summary>
        private void DownloadingTshritBundle()
        {
            switch (tshrit_Type)
            {
                case TShritTypeName.Drum_Black_T:
                case TShritTypeName.Drum_White_T:
                    break;

                case TShritTypeName.Fairy_T:
                    Downing("fairy_t");
                    break;

                case TShritTypeName.IronMan_Black_T:
                    Downing("ironman_b_t");
                    break;

                case TShritTypeName.IronMan_White_T:
                    Downing("ironman_w_t");
                    break;

                case TShritTypeName.KingSa_T:
                    Downing("kingsa_t");
                    break;

                case TShritTypeName.LuckyCat_T:
                    break;

                case TShritTypeName.Master_T:
                    Downing("master_t");
                    break;

                case TShritTypeName.Organs_Black_T:
                    Downing("organs_b_t");
                    break;

                case TShritTypeName.Organs_White_T:
                    Downing("organs_w_t");
                    break;

                case TShritTypeName.Pottery_HeNan_T:
                    Downing("taoyong_t");
                    break;

                case TShritTypeName.Tech_T:
                    Downing("teoh_t");
                    break;

                case TShritTypeName.MilBoy_T:
                    Downing("milboy_t");
                    break;

                case TShritTypeName.Wofl_T:
                    break;

                case TShritTypeName.Expo_T:
                    Downing("expo_t");
                    break;

                case TShritTypeName.DwebRobot:
                    Downing("dage_log");
                    break;

                case TShritTypeName.Cat_t:
                    Downing("cat_t");
                    break;

                case TShritTypeName.WuKong:
                    Downing("wukong");
                    break;
                default:
                    break;
            }
        }

        private void Downing(string bundleName)
        {
            // The request name is the base name plus "_2017", so KingSa_T requests
            // "kingsa_t_2017".
            BaseDownLoad down = new BaseDownLoad(bundleName + "_2017", MelroliaEmnu.AppLoadingBundleType.Tshrit_TrackImage_Bundle, MelroliaEmnu.AppRecongnizeType.ReadingImageTarget);
          
            // Clearing the flag as the download starts stops repeated found events from starting a
            // second one; a shirt with no bundle leaves it set for the next shirt.
            isCanRecongnizeTshritImg = false;
            // A successful download clears the flag again, so it stays cleared after the download
            // finishes.
            down.SuccessDownloadCallback += () =>
                {
                    isCanRecongnizeTshritImg = false;
                };
            // Scanning stops before the download request is handed to the download manager.
            MainProgramController.Instance.StopScanning();
            DownLoadManager.Instance.DownLoadAssetBundleV2(down);
        }

        private void OnTrackingFound()
        {
            // Passing true also collects components on inactive children, so hidden parts are
            // switched as well.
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
            // A bundle is requested only when no shirt model exists, no download is running and
            // the flag still allows it. Downing clears the flag when it starts a download.
            if (GloabalDataManager.instance_Tshrit_GO == null)
            {
                if (!GloabalDataManager.isDownLoading && isCanRecongnizeTshritImg)
                {
                    this.DownloadingTshritBundle();
                }
            }
            else if (!GloabalDataManager.instance_Tshrit_GO.activeSelf && GloabalDataManager.instance_Tshrit_GO.name == gameObject.name)
            {
                GloabalDataManager.instance_Tshrit_GO.SetActive(true);
            }
            Debug.LogFormat("uuu  {0}", gameObject.name);
            // The tip page closes and the flag is set on every found event, including when nothing
            // is downloaded.
            TTUIPage.ClosePage<GarlaLia.ScanLineTipPage>();
            isCatchTshrit = true;
        }

        private void OnTrackingLost()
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
        }

        public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            // DETECTED, TRACKED and EXTENDED_TRACKED count as found; every other status counts as
            // lost.
            if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                this.OnTrackingFound();
            }
            else
            {
                this.OnTrackingLost();
            }
        }

        private void Start()
        {
            this.mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            // The Unity bool conversion is false when no TrackableBehaviour is on this object, and
            // then no events arrive.
            if (this.mTrackableBehaviour)
            {
                this.mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }
    }
}
