// Stand-in for the Kudan AR SDK (a device tracker): it keeps its tracking method and ArbiTrack
// state, and answers the floor pose from the "kudan_floor_position" / "kudan_floor_rotation"
// settings (x,y,z).
using System;
using System.Globalization;
using System.Linq;
using Stubs;
using UnityEngine;

namespace Kudan.AR
{
    public class TrackingMethodBase : MonoBehaviour
    {
        public virtual string Name { get { return GetType().Name; } }
    }
    public class TrackingMethodMarkerless : TrackingMethodBase { }
    public class TrackingMethodMarker : TrackingMethodBase { }

    /// <summary>Moves its object to the tracker's ArbiTrack pose while tracking.</summary>
    public class MarkerlessTransformDriver : MonoBehaviour { }

    public class KudanTracker : MonoBehaviour
    {
        [SerializeField] TrackingMethodBase _defaultTrackingMethod;
        TrackingMethodBase m_Current;
        bool m_ArbiTracking;
        public TrackingMethodBase CurrentTrackingMethod { get { return m_Current; } }

        void Start()
        {
            m_Current = _defaultTrackingMethod;
            Debug.Log("[Kudan] tracker started");
        }
        void OnDisable() { m_ArbiTracking = false; }

        public void ChangeTrackingMethod(TrackingMethodBase newTrackingMethod)
        {
            m_Current = newTrackingMethod;
            Debug.Log("[Kudan] tracking method " + (newTrackingMethod == null ? "none" : newTrackingMethod.Name));
        }
        static Vector3 Vec(string key)
        {
            var v = (Settings.Get(key) ?? "0,0,0").Split(',').Select(s => float.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(v[0], v[1], v[2]);
        }
        public void FloorPlaceGetPose(out Vector3 position, out Quaternion orientation)
        {
            position = Vec("kudan_floor_position");
            orientation = Quaternion.Euler(Vec("kudan_floor_rotation"));
        }
        public void ArbiTrackStart(Vector3 position, Quaternion orientation) { m_ArbiTracking = true; Debug.Log("[Kudan] ArbiTrack start at " + position); }
        public void ArbiTrackStop() { m_ArbiTracking = false; Debug.Log("[Kudan] ArbiTrack stop"); }
        public bool ArbiTrackIsTracking() { return m_ArbiTracking; }
    }
}
