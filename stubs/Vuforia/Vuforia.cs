// Stand-in for the Vuforia SDK (a camera device and an image tracker): it keeps state, logs what
// it is asked, and answers from the settings. The camera image is the grey image of the file the
// "camera_frame" setting names; a target is TRACKED while its name is in the "targets_in_view"
// setting (comma separated) and NOT_FOUND otherwise. Datasets are the ImageTarget names of their
// XML file (<StreamingAssets>/QCAR/<name>.xml, or an absolute path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Stubs;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public interface Trackable
    {
        string Name { get; }
        int ID { get; }
    }
    public interface ImageTarget : Trackable { }
    sealed class NamedTarget : ImageTarget
    {
        static int s_Id;
        public NamedTarget(string name) { Name = name; ID = ++s_Id; }
        public string Name { get; }
        public int ID { get; }
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { UNKNOWN = -1, UNDEFINED = -2, NOT_FOUND = 0, DETECTED = 1, TRACKED = 2, EXTENDED_TRACKED = 3, LIMITED = 4 }
        [SerializeField] internal string m_TrackableName = "";
        readonly List<ITrackableEventHandler> m_Handlers = new List<ITrackableEventHandler>();
        Trackable m_Trackable;
        public string TrackableName { get { return m_TrackableName; } }
        public Trackable Trackable { get { return m_Trackable ?? (m_Trackable = new NamedTarget(m_TrackableName)); } }
        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;
        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { if (!m_Handlers.Contains(handler)) m_Handlers.Add(handler); }

        internal void Report(Status status)
        {
            if (status == CurrentStatus) return;
            var previous = CurrentStatus;
            CurrentStatus = status;
            Debug.Log("[Vuforia] " + m_TrackableName + " " + status);
            foreach (var h in m_Handlers.ToArray())
            {
                try { h.OnTrackableStateChanged(previous, status); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
    public class DataSetTrackableBehaviour : TrackableBehaviour { }
    public class ImageTargetBehaviour : DataSetTrackableBehaviour { }

    /// <summary>Vuforia removes the target's preview mesh when the scene starts.</summary>
    public class TurnOffBehaviour : MonoBehaviour
    {
        void Awake()
        {
            var r = GetComponent<MeshRenderer>(); if (r != null) Destroy(r);
            var f = GetComponent<MeshFilter>(); if (f != null) Destroy(f);
        }
    }

    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public class Image
    {
        public enum PIXEL_FORMAT { UNKNOWN_FORMAT = 0, RGB565 = 1, RGB888 = 2, GRAYSCALE = 4, RGBA8888 = 16 }
        public byte[] Pixels { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public int BufferWidth { get; internal set; }
        public int BufferHeight { get; internal set; }
        public PIXEL_FORMAT PixelFormat { get; internal set; }
        public bool IsValid() { return Pixels != null; }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }
        public static CameraDevice Instance { get; } = new CameraDevice();
        readonly HashSet<Image.PIXEL_FORMAT> m_Formats = new HashSet<Image.PIXEL_FORMAT>();
        string m_FramePath; DateTime m_FrameTime; byte[] m_Grey; int m_W, m_H;
        public bool IsInitialized { get; private set; } = true;
        public bool IsStarted { get; private set; }
        public CameraDirection Direction { get; private set; } = CameraDirection.CAMERA_DEFAULT;
        public FocusMode Focus { get; private set; }

        public bool Init(CameraDirection direction) { IsInitialized = true; Direction = direction; Debug.Log("[Vuforia] camera init " + direction); return true; }
        public bool Deinit() { IsInitialized = false; IsStarted = false; return true; }
        public bool Start()
        {
            if (!IsInitialized) return false;
            bool was = IsStarted;
            IsStarted = true;
            Debug.Log("[Vuforia] camera start");
            if (!was) VuforiaARController.Instance.CameraStarted();
            return true;
        }
        public bool Stop() { IsStarted = false; Debug.Log("[Vuforia] camera stop"); return true; }
        internal void Reset() { IsStarted = false; m_Formats.Clear(); }
        /// <summary>
        /// Every focus mode is accepted and true is returned; on a device Vuforia returns false for
        /// a mode the camera does not support.
        /// </summary>
        public bool SetFocusMode(FocusMode mode) { Focus = mode; return true; }
        public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
        {
            if (enabled) m_Formats.Add(format); else m_Formats.Remove(format);
            return true;
        }
        /// <summary>The grey image of the "camera_frame" file; none while stopped or unregistered.</summary>
        public Image GetCameraImage(Image.PIXEL_FORMAT format)
        {
            if (!IsStarted || !m_Formats.Contains(format)) return null;
            var path = Settings.Get("camera_frame");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            lock (m_Formats)
            {
                var stamp = File.GetLastWriteTimeUtc(path);
                if (path != m_FramePath || stamp != m_FrameTime)
                {
                    var img = StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(path), StbImageSharp.ColorComponents.Grey);
                    m_Grey = img.Data; m_W = img.Width; m_H = img.Height; m_FramePath = path; m_FrameTime = stamp;
                }
                // Each pixel is one grey byte whatever format was asked for, though the image
                // reports that format; Vuforia gives two, three or four bytes a pixel for RGB565,
                // RGB888 and RGBA8888.
                return new Image { Pixels = (byte[])m_Grey.Clone(), Width = m_W, Height = m_H, BufferWidth = m_W, BufferHeight = m_H, PixelFormat = format };
            }
        }
    }

    public class VuforiaARController
    {
        public static VuforiaARController Instance { get; } = new VuforiaARController();
        Action m_Started, m_Updated;
        Action<bool> m_Paused;
        VuforiaARController()
        {
            Engine.AfterUpdate += Tick;
            Engine.OnReset += () => { m_Started = null; m_Updated = null; m_Paused = null; CameraDevice.Instance.Reset(); };
        }
        public void RegisterVuforiaStartedCallback(Action callback) { m_Started += callback; }
        public void RegisterTrackablesUpdatedCallback(Action callback) { m_Updated += callback; }
        /// <summary>
        /// Pause callbacks are stored and cleared on reset but never invoked here, while Vuforia
        /// calls them with true and false as the application pauses and resumes.
        /// </summary>
        public void RegisterOnPauseCallback(Action<bool> callback) { m_Paused += callback; }
        internal void CameraStarted() { m_Started?.Invoke(); }

        /// <summary>Each frame while the camera runs: targets report their status, then the update callbacks run.</summary>
        void Tick()
        {
            if (!CameraDevice.Instance.IsStarted) return;
            var inView = new HashSet<string>((Settings.Get("targets_in_view") ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
            foreach (var tb in TrackerManager.AllTrackables())
                if (tb.isActiveAndEnabled)
                    tb.Report(inView.Contains(tb.TrackableName) ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
            m_Updated?.Invoke();
        }
    }

    public abstract class Tracker
    {
        public bool IsActive { get; private set; }
        public virtual bool Start() { IsActive = true; return true; }
        public virtual void Stop() { IsActive = false; }
    }

    public class DataSet
    {
        readonly List<string> m_Targets = new List<string>();
        public string Path { get; private set; }
        public bool Load(string name) { return Load(System.IO.Path.Combine(Application.streamingAssetsPath, "QCAR", name + ".xml"), VuforiaUnity.StorageType.STORAGE_APPRESOURCE); }
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            // STORAGE_APP is resolved against StreamingAssets like STORAGE_APPRESOURCE, whereas
            // Vuforia reads it from the app's own storage; STORAGE_ABSOLUTE and rooted paths are
            // used as given.
            if (storageType != VuforiaUnity.StorageType.STORAGE_ABSOLUTE && !System.IO.Path.IsPathRooted(path))
                path = System.IO.Path.Combine(Application.streamingAssetsPath, path);
            // Only the XML file must exist; Vuforia also needs the .dat file of the same name
            // beside it.
            if (!File.Exists(path)) return false;
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(path);
            m_Targets.Clear();
            foreach (XmlElement e in doc.GetElementsByTagName("ImageTarget")) m_Targets.Add(e.GetAttribute("name"));
            Path = path;
            Debug.Log("[Vuforia] dataset " + path + ": " + string.Join(", ", m_Targets));
            return true;
        }
        public IEnumerable<string> TargetNames { get { return m_Targets; } }
        public bool Contains(Trackable trackable) { return trackable != null && m_Targets.Contains(trackable.Name); }
    }

    public class ObjectTracker : Tracker
    {
        readonly List<DataSet> m_Active = new List<DataSet>();
        public DataSet CreateDataSet() { return new DataSet(); }
        /// <summary>
        /// destroyTrackables is ignored, so the target objects stay in the scene; Vuforia destroys
        /// them as well when it is true.
        /// </summary>
        public bool DestroyDataSet(DataSet set, bool destroyTrackables) { m_Active.Remove(set); return true; }
        /// <summary>Gives each target of the set that is not in the scene yet an object with an ImageTargetBehaviour.</summary>
        public bool ActivateDataSet(DataSet set)
        {
            if (set.Path == null) return false;
            if (!m_Active.Contains(set)) m_Active.Add(set);
            var have = new HashSet<string>(TrackerManager.AllTrackables().Select(t => t.TrackableName));
            foreach (var name in set.TargetNames)
                if (!have.Contains(name))
                {
                    var go = new GameObject("New Game Object");
                    go.AddComponent<ImageTargetBehaviour>().m_TrackableName = name;
                }
            return true;
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return TrackerManager.AllTrackables(); }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();
        readonly ObjectTracker m_ObjectTracker = new ObjectTracker();
        readonly StateManager m_StateManager = new StateManager();
        public T GetTracker<T>() where T : Tracker { return m_ObjectTracker as T; }
        public T InitTracker<T>() where T : Tracker { return GetTracker<T>(); }
        public StateManager GetStateManager() { return m_StateManager; }
        internal static List<TrackableBehaviour> AllTrackables()
        {
            return Engine.AllLiveObjects().SelectMany(g => g.GetComponents<TrackableBehaviour>()).ToList();
        }
    }

    public class VuforiaRenderer
    {
        public enum VideoBackgroundReflection { DEFAULT, ON, OFF }
        public struct VideoBGCfgData
        {
            public VideoBackgroundReflection reflection;
            public bool enabled;
        }
        public static VuforiaRenderer Instance { get; } = new VuforiaRenderer();
        VideoBGCfgData m_Config = new VideoBGCfgData { enabled = true };
        public VideoBGCfgData GetVideoBackgroundConfig() { return m_Config; }
        public void SetVideoBackgroundConfig(VideoBGCfgData config) { m_Config = config; Debug.Log("[Vuforia] video background reflection " + config.reflection); }
    }
}
