/*
 * Manages the flat, depth-first list of keyword rows behind a tree view, where Level gives depth
 * and a deeper row right after another is its child. LoadData fetches rows through a supplied
 * function, rebuilds the list and re-ticks previously selected paths. Search marks matching rows
 * and their ancestors in a bit array. The nested enumerator walks the list, skipping collapsed
 * subtrees and, when searched, rows outside the bit array, so Count and enumeration reflect only
 * visible rows. Selections are stored in the parent FilterCheckBox's context lists.
 */
using BlazorAppsServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Renmevik.ViewModel.KeywordFilter
{
    public class FilterCheckBoxItemsData : IKeywordFilterItemsData, ICollection<IKeywordFilterItemData>
    {
        //Manager class for a tree list

        #region Data
        private string m_searchString;
        private BitArray? m_visibleInSearchArray;

        public event Action? HasChanged;
        public event Action? OnDataReload;
        public event Action? SelectedChanged;
        public event Action? OnSearchReset;

        private List<FilterCheckBoxItemData> m_kwList;
        #endregion

        #region Properties
        public IKeywordFilterItemsData.FilterStateEnum FilterState { get; private set; }

        public IKeywordFilter ParentInterface { get; private set; }

        public FilterCheckBox Parent { get; private set; }

        public bool IsAllCollapse { get; set; }

        public string SearchValue { get; private set; }

        public List<KeywordSelectedData> SelectedSegKeywords { get; } = new List<KeywordSelectedData>();

        public List<KeywordSelectedData> SelectedDocKeywords { get; } = new List<KeywordSelectedData>();
        #endregion

        #region C_Tor
        public FilterCheckBoxItemsData(FilterCheckBox parent)
        {
            Parent = parent;
            ParentInterface = parent;
            m_kwList = new List<FilterCheckBoxItemData>();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Both context lists are cleared. With initTargetKeywords both are refilled; otherwise
        /// only the side this filter does not edit is refilled, and the edited side stays empty.
        /// </summary>
        public void InitKeyword(string[] docList, string[] segList, bool initTargetKeywords)
        {
            Parent.SelectedDocKeywords.Clear();
            Parent.SelectedSegKeywords.Clear();

            if (initTargetKeywords)
            {

                Parent.SelectedDocKeywords.AddRange(docList.Select(x => new KeywordSelectedData(x)));
                Parent.SelectedSegKeywords.AddRange(segList.Select(x => new KeywordSelectedData(x)));
            }
            else
            {
                if(Parent.IsForDocument)
                {
                    Parent.SelectedSegKeywords.AddRange(segList.Select(x => new KeywordSelectedData(x)));

                }
                else
                {
                    Parent.SelectedDocKeywords.AddRange(docList.Select(x => new KeywordSelectedData(x)));
                }
            }

        }

        public void RemoveSelectedKeyword(KeywordSelectedData keyword)
        {
            // Every entry with an equal path is removed from the edited side's list.
            if (ParentInterface.IsForDocument)
                Parent.SelectedDocKeywords.RemoveAll(elt => elt.FullPath == keyword.FullPath );
            else
                Parent.SelectedSegKeywords.RemoveAll(elt => elt.FullPath == keyword.FullPath);
            // Null when no single item matches the path, and then nothing is unticked. The setter
            // reentry is stopped because IsSelected is already false.
            FindKeywordFromData(keyword)?.IsSelected = false;
            SelectedChanged?.Invoke();
        }

        public void AddSelectedKeyword(KeywordSelectedData keyword)
        {
            // The list is re-sorted with KeywordSelectedTestComparer on each add.
            var keyList = ParentInterface.IsForDocument ? Parent.SelectedDocKeywords : Parent.SelectedSegKeywords;
            keyList.Add(keyword);
            keyList.Sort(new KeywordSelectedTestComparer());
            SelectedChanged?.Invoke();
        }

        public void ToggleKeywordSelection(KeywordSelectedData keyword)
        {
            // Does nothing when no row, or more than one row, has the path.
            FilterCheckBoxItemData item = FindKeywordFromData(keyword);
            if (item != null)
                item.IsSelected = !item.IsSelected;
        }

        public void ClearSelectedKeywords()
        {
            var keyList = ParentInterface.IsForDocument ? Parent.SelectedDocKeywords : Parent.SelectedSegKeywords;

            // Rows are collected first because each untick calls RemoveSelectedKeyword, which
            // removes entries from keyList while it would still be enumerated.
            List<FilterCheckBoxItemData> itemList = new();

            foreach (var elt in keyList)
            {
                itemList.Add(FindKeywordFromData(elt));
            }

            foreach(var elt in itemList)
            {
                if (elt != null)
                    elt.IsSelected = false;
            }

            // Entries with no single matching row are dropped here as well.
            keyList.Clear();
            SelectedChanged?.Invoke();
        }

        /// <summary>
        /// Compares paths exactly, case included, and returns null unless exactly one row matches.
        /// </summary>
        private FilterCheckBoxItemData FindKeywordFromData(KeywordSelectedData keywordData)
        {
            var keyword = m_kwList.Where(elt => elt.FullPath == keywordData.FullPath);
            if (keyword != null)
            {

                if (keyword.Count() != 1)
                    return null;
                return keyword.First();
            }
            return null;
        }

        void AttachToParent(FilterCheckBoxItemData item)
        {
            item.Parent = this;
            // Each row's collapse change is forwarded as HasChanged so the view redraws.
            item.CollapsedChanged += () => HasChanged?.Invoke();
        }

        public void Search(string value)
        {
            m_searchString = value.Trim();
            // Holds the index of the latest row seen at each level, so a row's Level must lie
            // within 0 to MAX_KEYWORD_LEVEL.
            int[] lastLevelIndexes = new int[IKeywordFilterItemsData.MAX_KEYWORD_LEVEL + 1];

            SearchValue = m_searchString;

            // Checks the trimmed value, so a whitespace-only query resets like an empty one.
            IKeywordFilterItemsData.FilterStateEnum mode = string.IsNullOrEmpty(m_searchString) ? IKeywordFilterItemsData.FilterStateEnum.Unfiltered : IKeywordFilterItemsData.FilterStateEnum.Searched;
            
            if (mode == IKeywordFilterItemsData.FilterStateEnum.Searched)
            {
                // One bit per row; the enumerator skips rows whose bit is not set.
                m_visibleInSearchArray = new BitArray(m_kwList.Count, false);
                string searchNormalized = StringComparer.RemoveDiacritics(m_searchString);
                for (int i = 0; i < m_kwList.Count; i++)
                {
                    FilterCheckBoxItemData item = m_kwList[i];
                    // Search flags are reset on every row, so all rows start expanded in search,
                    // and a row regains HasChildInSearch only from a later matching descendant.
                    item.IsCollapsedInSearch = false;
                    item.HasChildInSearch = false;
                    lastLevelIndexes[item.Level] = i;

                    // Matching uses the diacritic-free value and ignores case.
                    if (item.NormalizedValue.Contains(searchNormalized, StringComparison.InvariantCultureIgnoreCase))
                    {
                        m_visibleInSearchArray[i] = true;
                        // Marks the latest row at each shallower level, which in depth-first order
                        // are the ancestors. For rows A(1), B(2), C(3) and a match on C, bit 2 is
                        // set, then lastLevelIndexes[2]=1 and [1]=0 mark B and A visible with
                        // HasChildInSearch. Level 0 is not reached.
                        for (int level = item.Level - 1; level > 0; level--)
                        {
                            int index = lastLevelIndexes[level];
                            m_visibleInSearchArray[index] = true;
                            m_kwList[index].HasChildInSearch = true;
                        }
                    }
                }
            }

            // In Unfiltered mode the old bit array is left in place; the enumerator reads it only
            // when Searched.
            FilterState = mode;
            HasChanged?.Invoke();
        }

        public void CollapseAll(bool collapse)
        {
            // Only rows with children change. Each change fires HasChanged through
            // CollapsedChanged, and HasChanged fires once more at the end.
            IsAllCollapse = collapse;
            foreach (FilterCheckBoxItemData item in m_kwList)
            {
                if (item.HasChild)
                    item.IsCollapsed = collapse;
            }
            HasChanged?.Invoke();
        }

        public List<IKeywordFilterItemData> GetKeywordListWithFilter(string filter, int maxItems)
        {
            // Matches the raw Value, not the normalized one, across every row regardless of
            // collapse or search, and keeps the first maxItems in list order.
            return m_kwList.Where(item => item.Value.Contains(filter, StringComparison.InvariantCultureIgnoreCase)).Take(maxItems).ToList<IKeywordFilterItemData>();
        }


        public int GetItemIndex(FilterCheckBoxItemData item)
        {
            // Index in the full list, not among visible rows; -1 when the row is absent.
            return m_kwList.IndexOf(item);
        }

        internal async Task LoadData(Func<IKeywordFilterService.KeywordServiceData, Task<IEnumerable<FilterCheckBoxItemData>>> dataEnum,
            IKeywordFilterService.KeywordServiceData data)
        {
            try
            {
                int[] lastLevelIndexes = new int[IKeywordFilterItemsData.MAX_KEYWORD_LEVEL + 1];
                // Clear raises HasChanged before the fetch, so the view shows an empty list while
                // loading.
                Clear();
                // The continuation is not forced back onto the captured context.
                var items = await dataEnum(data).ConfigureAwait(false);

                var selectedKeywords = ParentInterface.IsForDocument ? Parent.SelectedDocKeywords : Parent.SelectedSegKeywords;

                // The paths are kept and the list is emptied. Ticking each matched row then
                // re-adds it through AddSelectedKeyword, so paths missing from the new data drop
                // out of the selection.
                List<string> keywordList = selectedKeywords.Select(item => item.FullPath).ToList();
                selectedKeywords.Clear();
                int index = 0;
                foreach (var item in items)
                {
                    // Add must come first: it attaches the row to this parent, which the
                    // IsSelected setter needs, and it sets the previous row's HasChild.
                    Add(item);
                    lastLevelIndexes[item.Level] = index;
                    for (int i = 0; i < keywordList.Count; i++)
                    {
                        // Unlike FindKeywordFromData, this comparison ignores case.
                        if (String.Compare(item.FullPath, keywordList[i], StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            item.IsSelected = true;
                            // Expands the ancestors from Level-1 down to 1 so the ticked row is
                            // shown; a match at level 3 expands the latest rows at levels 2 and 1.
                            for (int level = item.Level - 1; level > 0; level--)
                            {
                                m_kwList[lastLevelIndexes[level]].IsCollapsed = false;
                            }
                            break;
                        }
                    }
                    index++;
                }
                // A search still in force is run again so that it marks the new rows.
                if (FilterState == IKeywordFilterItemsData.FilterStateEnum.Searched)
                    Search(m_searchString);
                // New rows start with their collapse flag set, which matches this value.
                IsAllCollapse = true;
            }
            catch (Exception ex)
            {
                // Any failure while fetching or filling is written to the console and not
                // rethrown. The events below still fire with whatever rows were added.
                Console.WriteLine("Checkbox load data error : " + ex.ToString());
            }

            HasChanged?.Invoke();
            OnDataReload?.Invoke();
        }

        private int EvalCountOfVisibleItems()
        {
            // Counts without the enumerator. hidedLevel is the level of the latest collapsed
            // visible row, with 0 meaning nothing is hidden, and deeper rows are skipped until one
            // appears at that level or above. For A(1) collapsed, then B(2), C(2), D(1), the rows
            // counted are A and D, giving 2.
            if (FilterState == IKeywordFilterItemsData.FilterStateEnum.Unfiltered)
            {
                int count = 0;
                int hidedLevel = 0;
                foreach (FilterCheckBoxItemData item in m_kwList)
                {
                    if (hidedLevel == 0 || item.Level <= hidedLevel)
                    {
                        count++;
                        hidedLevel = item.IsCollapsed ? item.Level : 0;
                    }
                }
                return count;

            }
            else
            {
                // In searched mode the enumerator is walked, so the count follows both the bit
                // array and the search collapse flags.
                var enumerator = new CustomEnumerator(m_kwList, m_searchString, FilterState, m_visibleInSearchArray);
                var count = 0;
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    count++;
                }
                return count;
            }
        }

        private class CustomEnumerator : IEnumerator<FilterCheckBoxItemData>
        {
            #region Data
            IList<FilterCheckBoxItemData> m_list;
            string m_searchString;
            IKeywordFilterItemsData.FilterStateEnum m_mode;
            BitArray m_visibleBySearchArray;

            int m_index;
            #endregion

            #region C_Tor
            public CustomEnumerator(List<FilterCheckBoxItemData> data, string searchValue, IKeywordFilterItemsData.FilterStateEnum mode, BitArray visibleBySearchArray)
            {
                m_mode = mode;
                m_searchString = searchValue;
                m_list = data;
                m_index = -1;
                m_visibleBySearchArray = visibleBySearchArray;
            }
            #endregion

            #region Properties
            public FilterCheckBoxItemData Current
            {
                get
                {
                    // Before the first MoveNext, Current is null.
                    if (m_index == -1)
                        return null;
                    return m_list[m_index];
                }
            }

            object IEnumerator.Current => Current;
            #endregion

            #region Methods
            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                if (m_index == -1)
                    return InternalMoveNext();

                // When the current row is collapsed, its subtree is skipped: rows are passed until
                // one at the same or a shallower level, which becomes current.
                if (m_list[m_index].IsCollapsed)
                {
                    int hidedLevel = m_list[m_index].Level;
                    while (InternalMoveNext())
                    {
                        if (m_list[m_index].Level <= hidedLevel)
                            return true;
                    }
                    return false;
                }
                else
                {
                    return InternalMoveNext();
                }

            }



            public void Reset()
            {
                m_index = -1;
            }

            private bool InternalMoveNext()
            {
                if (m_index + 1 < m_list.Count)
                {
                    m_index++;
                    if (m_mode == IKeywordFilterItemsData.FilterStateEnum.Searched)
                    {
                        // In searched mode, moves on to the next row whose bit is set, and returns
                        // false when none is left.
                        while (!m_visibleBySearchArray[m_index])
                        {
                            if(m_index + 1 >= m_list.Count)
                                return false;
                            m_index++;
                        }
                    }
                    return true;
                }
                return false;
            }
            #endregion
        }
        #endregion

        #region ICollection


        public void Add(IKeywordFilterItemData item)
        {
            var lastElt = m_kwList.Count > 0 ? m_kwList.Last() : null;
            // Rows must arrive in depth-first order, because the previous row gets HasChild only
            // when the new row is deeper.
            if (lastElt != null)
                lastElt.HasChild = lastElt.Level < item.Level;
            m_kwList.Add((FilterCheckBoxItemData)item);
            AttachToParent((FilterCheckBoxItemData)item);
        }

        public bool Remove(IKeywordFilterItemData item)
        {
            return m_kwList.Remove((FilterCheckBoxItemData)item);
        }

        /// <summary>
        /// Counts visible rows, not stored ones, and walks the list on every call.
        /// </summary>
        public int Count => EvalCountOfVisibleItems();

        public bool IsReadOnly => false;



        public void Clear()
        {
            m_kwList.Clear();
            HasChanged?.Invoke();
        }

        public bool Contains(IKeywordFilterItemData item)
        {
            return m_kwList.Contains(item);
        }

        public void CopyTo(IKeywordFilterItemData[] array, int arrayIndex)
        {
            // Copies only visible rows, in display order.
            foreach (var item in this)
                array[arrayIndex++] = item;
        }

        public IEnumerator<IKeywordFilterItemData> GetEnumerator()
        {
            // Each call gets a fresh enumerator with the current search state.
            return new CustomEnumerator(m_kwList, m_searchString, FilterState, m_visibleInSearchArray);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new CustomEnumerator(m_kwList, m_searchString, FilterState, m_visibleInSearchArray);
        }
        #endregion
    }
}
