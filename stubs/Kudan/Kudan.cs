// Stand-in for the Kudan AR SDK (a device tracker): it keeps its tracking method and ArbiTrack
// state, answers the floor pose from the "kudan_floor_position" / "kudan_floor_rotation" settings
// (x,y,z), and loses ArbiTrack while the "kudan_track_lost" setting is true. Markerless transform
// drivers show their object at the ArbiTrack pose while it tracks and hide it otherwise.
using System.Collections.Generic;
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

    public class MarkerlessTransformDriver : MonoBehaviour
    {
        internal static readonly List<MarkerlessTransformDriver> s_Drivers = new List<MarkerlessTransformDriver>();
        void Awake() { s_Drivers.Add(this); }
        void OnDestroy() { s_Drivers.Remove(this); }
    }

    public class KudanTracker : MonoBehaviour
    {
        [SerializeField] TrackingMethodBase _defaultTrackingMethod;
        TrackingMethodBase m_Current;
        bool m_ArbiTracking;
        Vector3 m_ArbiPosition;
        Quaternion m_ArbiRotation;
        public TrackingMethodBase CurrentTrackingMethod { get { return m_Current; } }

        void Start()
        {
            m_Current = _defaultTrackingMethod;
            Debug.Log("[Kudan] tracker started");
        }
        void OnDisable() { m_ArbiTracking = false; }
        void Update()
        {
            if (Settings.GetBool("kudan_track_lost", false)) m_ArbiTracking = false;
            foreach (var d in MarkerlessTransformDriver.s_Drivers.ToList())
            {
                if (d == null) continue;
                if (d.gameObject.activeSelf != m_ArbiTracking) d.gameObject.SetActive(m_ArbiTracking);
                if (m_ArbiTracking) { d.transform.position = m_ArbiPosition; d.transform.rotation = m_ArbiRotation; }
            }
        }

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
        public void ArbiTrackStart(Vector3 position, Quaternion orientation)
        {
            m_ArbiTracking = true; m_ArbiPosition = position; m_ArbiRotation = orientation;
            Debug.Log("[Kudan] ArbiTrack start at " + position);
        }
        public void ArbiTrackStop() { m_ArbiTracking = false; Debug.Log("[Kudan] ArbiTrack stop"); }
        public bool ArbiTrackIsTracking() { return m_ArbiTracking; }
    }
}
