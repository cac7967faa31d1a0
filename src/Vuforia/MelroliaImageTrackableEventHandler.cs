/*
 * Shows or hides an image target's content as Vuforia reports its tracking state. Start finds the
 * TrackableBehaviour on the same object and registers this handler with it. Each state change then
 * goes either to OnTrackingFound, which enables every Renderer and Collider under the object, or
 * to OnTrackingLost, which disables them.
 */
namespace Vuforia
{
    using UnityEngine;

    public class MelroliaImageTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        private TrackableBehaviour mTrackableBehaviour;

        private void Start()
        {
            this.mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            // With no TrackableBehaviour on this object nothing is registered, so no callbacks
            // arrive and the children keep the enabled state they started with.
            if (this.mTrackableBehaviour)
            {
                this.mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            // Any other status, such as NO_POSE or LIMITED, counts as lost and hides the content.
            if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                this.OnTrackingFound();
            }
            else
            {
                this.OnTrackingLost();
            }
        }

        private void OnTrackingFound()
        {
            // Passing true also collects components on inactive children, so they are switched too
            // and take effect once those objects are activated.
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
            Debug.LogFormat("this name {0} gameobejct is found", gameObject.name);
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
            Debug.LogFormat("this name {0} gameobejct is lose", gameObject.name);
        }
    }
}
