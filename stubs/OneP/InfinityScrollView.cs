// Replacement for OneP's InfinityScrollView, written from its callers: a vertical list of
// totalNumberItem rows shown through a few recycled row objects made from the row prefab. The
// scrollbar's value (1 is the top) picks the first row in view; rows that come into view are
// reloaded through InfinityBaseItem.Reload(this, row).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OneP.InfinityScrollView
{
    public class InfinityBaseItem : MonoBehaviour
    {
        public int Index = -1;
        public virtual void Reload(InfinityScrollView infinity, int _index) { Index = _index; }
    }

    public class InfinityScrollView : MonoBehaviour
    {
        public GameObject itemPrefab;
        public Scrollbar scrollbar;
        public int rowsInView = 4;
        public int totalNumberItem;
        readonly List<InfinityBaseItem> m_Rows = new List<InfinityBaseItem>();
        bool m_Listening;

        public int FirstRowInView
        {
            get { return Mathf.RoundToInt((1f - (scrollbar == null ? 1f : scrollbar.value)) * Mathf.Max(0, totalNumberItem - rowsInView)); }
        }

        public void Setup(int count)
        {
            totalNumberItem = count;
            while (m_Rows.Count < rowsInView)
            {
                var go = (GameObject)Instantiate(itemPrefab, transform, false);
                m_Rows.Add(go.GetComponent<InfinityBaseItem>());
            }
            if (!m_Listening && scrollbar != null)
            {
                m_Listening = true;
                scrollbar.onValueChanged.AddListener(v => Reload(false));
            }
        }

        public void InternalReload() { Reload(true); }

        void Reload(bool all)
        {
            int first = FirstRowInView;
            for (int i = 0; i < m_Rows.Count; i++)
            {
                int index = first + i;
                var row = m_Rows[i];
                bool show = index < totalNumberItem;
                row.gameObject.SetActive(show);
                if (show && (all || row.Index != index)) row.Reload(this, index);
            }
        }
    }
}
