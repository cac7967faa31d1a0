// Replacement for TinyTeam UI's TTUIPage, written from its callers: a page loads its prefab once
// through the loader our TTUIBind.Bind sets, puts it under the UIRoot's canvas, calls Awake(go)
// once, then each ShowPage shows it and calls Refresh. A HideOther page hides the other open
// Normal pages; ClosePage hides an open page.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TinyTeam.UI
{
    public enum UIType { Normal, Fixed, PopUp, None }
    public enum UIMode { DoNothing, HideOther, NeedBack, NoNeedBack }
    public enum UICollider { None, Normal, WithBg }

    public abstract class TTUIPage
    {
        public string name = string.Empty;
        public UIType type = UIType.Normal;
        public UIMode mode = UIMode.DoNothing;
        public UICollider collider = UICollider.None;
        public string uiPath = string.Empty;
        public GameObject gameObject;
        public Transform transform;

        static readonly Dictionary<string, TTUIPage> m_allPages = new Dictionary<string, TTUIPage>();
        static readonly List<TTUIPage> m_currentPageNodes = new List<TTUIPage>();
        public static Dictionary<string, TTUIPage> allPages { get { return m_allPages; } }
        public static Func<string, Object> delegateSyncLoadUI = null;

        static TTUIPage()
        {
            Stubs.Engine.OnReset += () => { m_allPages.Clear(); m_currentPageNodes.Clear(); };
        }

        public TTUIPage(UIType type, UIMode mod, UICollider col)
        {
            this.type = type; mode = mod; collider = col;
            name = GetType().ToString();
        }

        public virtual void Awake(GameObject go) { }
        public virtual void Refresh() { }
        public virtual void Active() { gameObject.SetActive(true); }
        public virtual void Hide() { gameObject.SetActive(false); }
        public bool isActive() { return gameObject != null && gameObject.activeSelf; }

        static void BindLoader()
        {
            var bind = Type.GetType("TinyTeam.UI.TTUIBind, Assembly-CSharp");
            bind?.GetMethod("Bind")?.Invoke(null, null);
        }

        protected void Show()
        {
            if (gameObject == null)
            {
                BindLoader();
                // When no loader is set, this stub gives up with an error; TinyTeam UI falls back
                // to Resources.Load(uiPath).
                var prefab = delegateSyncLoadUI == null ? null : delegateSyncLoadUI(uiPath) as GameObject;
                if (prefab == null) { Debug.LogError("[UI] Cant sync load your ui prefab " + uiPath); return; }
                var go = (GameObject)Object.Instantiate(prefab);
                var root = GameObject.Find("UIRoot");
                var canvas = root == null ? null : root.GetComponentInChildren<Canvas>(true);
                if (canvas == null) Debug.LogError("[UI] no UIRoot with a Canvas for " + uiPath);
                else go.transform.SetParent(canvas.transform, false);
                gameObject = go; transform = go.transform;
                Debug.Log("[UI] open " + name);
                Awake(go);
            }
            Active();
            Refresh();
            if (type != UIType.Normal) return;
            if (mode == UIMode.HideOther)
                foreach (var other in m_currentPageNodes.ToList())
                    if (other != this && other.isActive()) other.Hide();
            m_currentPageNodes.Remove(this);
            m_currentPageNodes.Add(this);
        }

        public static void ShowPage<T>() where T : TTUIPage, new()
        {
            var key = typeof(T).ToString();
            if (!m_allPages.TryGetValue(key, out var page) || page == null) m_allPages[key] = page = new T();
            page.Show();
        }

        public static void ClosePage<T>() where T : TTUIPage
        {
            if (!m_allPages.TryGetValue(typeof(T).ToString(), out var page) || page == null) return;
            m_currentPageNodes.Remove(page);
            if (page.isActive()) page.Hide();
        }
    }
}
