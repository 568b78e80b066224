/*
 * Debug memory viewer drawn with immediate-mode GUI inside the cheats window. DrawMemory shows
 * allocated and free memory, filter buttons, paging and sort controls, and a scrolling list of
 * loaded objects with their runtime sizes. A filter click calls UpdateElements, which rebuilds the
 * shared m_Elements list, resets paging and sorts it; the sort toggle re-sorts that same list in
 * place. Update refreshes the free-memory text that DrawMemory reads. DrawMemory uses GUILayout,
 * so it must be called from an OnGUI pass, and Awake takes its styles from CheatsManager, which
 * must already exist.
 */
namespace DRAVATRO.Cheats
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Profiling;

    public class DebugMemory: MonoBehaviour
    {
        /// <summary>
        /// Unit suffixes, indexed by how many times FormatMemory divided by 1024.
        /// </summary>
        private readonly string[] m_Units = new string[] {"b", "kb", "mb", "gb", "tb"};
        private Filters m_CurrentFilter = Filters.Textures;
        private SortBy m_CurrentSortBy;
        private List<Element> m_Elements = new List<Element>();
        /// <summary>
        /// Rows per page; together with m_CurrentPage it selects the slice of m_Elements that is
        /// drawn.
        /// </summary>
        private int m_ElementPerPage = 50;
        private const int m_NbSample = 60;
        /// <summary>
        /// Frames counted by Update; reaching 60 enables the refresh of m_DisplayMemory.
        /// </summary>
        private int m_SampleCount;
        private string m_DisplayMemory = "0b";
        private int m_TotalSize;
        private int m_CurrentPage;
        /// <summary>
        /// Zero-based index of the last page, set by UpdateElements.
        /// </summary>
        private int m_MaxPage;
        private Vector2 m_ScrollView = Vector2.zero;
        private GUIStyle m_StyleBtn;
        private GUIStyle m_StyleLbl;
        private GUIStyle m_StyleLblSmall;
        private GUIStyle m_StyleLbl2;
        private GUIStyle m_StyleLbl3;

        /// <summary>
        /// Derives three label styles from the shared label style, sized as fractions of the cheats
        /// window width: 10% for the page counter, 70% for object names and 30% for the totals.
        /// Copies are made so that setting widths leaves the shared style unchanged.
        /// </summary>
        private void Awake()
        {
            this.m_StyleBtn = Singleton<CheatsManager>.Instance.BaseStyleBtn;
            this.m_StyleLbl = Singleton<CheatsManager>.Instance.BaseStyleLabel;
            this.m_StyleLblSmall = new GUIStyle(this.m_StyleLbl);
            this.m_StyleLblSmall.fixedWidth = Singleton<CheatsManager>.Instance.WindowSizeX * 0.1f;
            this.m_StyleLblSmall.alignment = TextAnchor.MiddleCenter;
            this.m_StyleLbl2 = new GUIStyle(this.m_StyleLbl);
            this.m_StyleLbl2.fixedWidth = Singleton<CheatsManager>.Instance.WindowSizeX * 0.7f;
            this.m_StyleLbl3 = new GUIStyle(this.m_StyleLbl);
            this.m_StyleLbl3.fixedWidth = Singleton<CheatsManager>.Instance.WindowSizeX * 0.3f;
        }

        /// <summary>
        /// Divides by 1024 while the value is above 1024, stepping through m_Units, then rounds to
        /// one decimal. Example: 1,572,864 bytes becomes 1536 after one division and 1.5 after the
        /// second, giving "1.5mb". Exactly 1024 stays "1024b" because the test is strictly greater.
        /// </summary>
        private string FormatMemory(int bytes)
        {
            float size = bytes;
            int index = 0;
            while ((size > 1024f) && (index < this.m_Units.Length))
            {
                size /= 1024f;
                index++;
            }
            size = Mathf.Round(size * 10f) / 10f;
            return (size + this.m_Units[index]);
        }

        public void DrawMemory()
        {
            using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
            {
                GUILayout.Label("Allocated " + this.FormatMemory(ReturnExtensions.ResultToInt(Profiler.GetTotalAllocatedMemoryLong())), this.m_StyleLbl3, new GUILayoutOption[0]);
                GUILayout.Label("Unused " + this.m_DisplayMemory, this.m_StyleLbl3, new GUILayoutOption[0]);
            }
            using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
            {
                // Five buttons cover All through Audio; the trailing count member is not a filter.
                int filterCount = (int) Filters.count;
                for (int i = 0; i < filterCount; i++)
                {
                    Filters filter = (Filters) i;
                    if (GUILayout.Button(filter.ToString(), this.m_StyleBtn, new GUILayoutOption[0]))
                    {
                        this.m_CurrentFilter = filter;
                        this.UpdateElements();
                    }
                }
            }
            using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
            {
                // The page guards keep m_CurrentPage within 0..m_MaxPage.
                if (GUILayout.Button("<<", this.m_StyleBtn, new GUILayoutOption[0]) && (this.m_CurrentPage > 0))
                {
                    this.m_CurrentPage--;
                }
                GUILayout.Label(this.m_CurrentPage + 1 + "/" + (this.m_MaxPage + 1), this.m_StyleLblSmall, new GUILayoutOption[0]);
                if (GUILayout.Button(">>", this.m_StyleBtn, new GUILayoutOption[0]) && (this.m_CurrentPage < this.m_MaxPage))
                {
                    this.m_CurrentPage++;
                }
                if (GUILayout.Button("Sorting by " + this.m_CurrentSortBy, this.m_StyleBtn, new GUILayoutOption[0]))
                {
                    // Flips between the two orders and re-sorts the current list; the current page
                    // is kept.
                    this.m_CurrentSortBy = (this.m_CurrentSortBy == SortBy.Size) ? SortBy.Name : SortBy.Size;
                    this.SortList();
                }
                GUILayout.Label("Total Size : " + this.FormatMemory(this.m_TotalSize), this.m_StyleLbl3, new GUILayoutOption[0]);
            }
            this.m_ScrollView = GUILayout.BeginScrollView(this.m_ScrollView, new GUILayoutOption[] { GUILayout.Width(Singleton<CheatsManager>.Instance.WindowSizeX), GUILayout.Height(Singleton<CheatsManager>.Instance.WindowSizeY * 0.8f) });
            // Example: page 2 at 50 per page visits indices 100 to 149, skipping any past the end
            // of the list.
            int endIndex = (this.m_CurrentPage * this.m_ElementPerPage) + this.m_ElementPerPage;
            for (int j = this.m_CurrentPage * this.m_ElementPerPage; j < endIndex; j++)
            {
                if (j < this.m_Elements.Count)
                {
                    using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
                    {
                        GUILayout.Label(j + " - " + this.m_Elements[j].m_ID, this.m_StyleLbl2, new GUILayoutOption[0]);
                        GUILayout.Label(this.FormatMemory(this.m_Elements[j].m_Size), this.m_StyleLbl, new GUILayoutOption[0]);
                    }
                }
            }
            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Size order is descending because the comparison is negated, so the largest objects come
        /// first. Name order is ascending by string comparison.
        /// </summary>
        private void SortList()
        {
            if (this.m_CurrentSortBy == SortBy.Size)
            {
                this.m_Elements.Sort((a, b) => -a.m_Size.CompareTo(b.m_Size));
            }
            else
            {
                this.m_Elements.Sort((a, b) => a.m_ID.CompareTo(b.m_ID));
            }
        }

        /// <summary>
        /// Counts frames; once the count reaches 60, the free-memory text is recomputed through
        /// DRAVATRODebug.GetHardwareFreeMemory and FormatMemory.
        /// </summary>
        private void Update()
        {
            this.m_SampleCount++;
            if (this.m_SampleCount >= m_NbSample)
            {
                this.m_DisplayMemory = this.FormatMemory(DRAVATRODebug.GetHardwareFreeMemory());
            }
        }

        /// <summary>
        /// Rebuilds the list from every loaded object of the filter's type.
        /// Resources.FindObjectsOfTypeAll also returns assets and inactive objects, not just
        /// objects in the scene. Unnamed objects are skipped and add nothing to the total.
        /// </summary>
        private void UpdateElements()
        {
            this.m_CurrentPage = 0;
            this.m_Elements = new List<Element>();
            UnityEngine.Object[] objects = null;
            if (this.m_CurrentFilter == Filters.Audio)
            {
                objects = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
            }
            else if (this.m_CurrentFilter == Filters.Textures)
            {
                objects = Resources.FindObjectsOfTypeAll(typeof(Texture));
            }
            else if (this.m_CurrentFilter == Filters.Animations)
            {
                objects = Resources.FindObjectsOfTypeAll(typeof(AnimationClip));
            }
            else if (this.m_CurrentFilter == Filters.Models)
            {
                objects = Resources.FindObjectsOfTypeAll(typeof(Mesh));
            }
            else
            {
                objects = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
            }
            this.m_TotalSize = 0;
            foreach (UnityEngine.Object obj in objects)
            {
                if (obj.name != string.Empty)
                {
                    Element item = new Element();
                    item.m_ID = obj.name;
                    if (this.m_CurrentFilter == Filters.All)
                    {
                        // In the All view the type is appended without its UnityEngine. prefix, so
                        // a texture named Logo shows as "Logo [Texture2D]".
                        item.m_ID = (obj.name + " [" + obj.GetType().ToString() + "]").Replace("UnityEngine.", string.Empty);
                    }
                    item.m_Size = ReturnExtensions.ResultToInt(Profiler.GetRuntimeMemorySizeLong(obj));
                    this.m_Elements.Add(item);
                    this.m_TotalSize += item.m_Size;
                }
            }
            this.m_CurrentPage = 0;
            // Integer division: 120 elements at 50 per page gives 2, so pages 1/3 to 3/3 are
            // shown. An empty list gives a single page.
            this.m_MaxPage = (this.m_Elements.Count - 1) / this.m_ElementPerPage;
            this.SortList();
        }

        private class Element
        {
            public string m_ID;
            public int m_Size;
        }

        /// <summary>
        /// Order matters, because DrawMemory casts 0..4 to these values to build the buttons.
        /// </summary>
        private enum Filters
        {
            All,
            Textures,
            Models,
            Animations,
            Audio,
            count
        }

        private enum SortBy
        {
            Size,
            Name
        }
    }
}
