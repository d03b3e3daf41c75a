/*
 * Holds one row of the keyword tree: its level, display value, item count, full path and a
 * diacritic-free copy of the value used by search. Each row must be attached to a
 * FilterCheckBoxItemsData parent before selection changes, because ticking writes to the parent's
 * selected list and collapse reads the parent's search state. Separate collapse and child flags
 * are kept for searched mode, so a search leaves the normal tree state untouched.
 */
using System;
using System.Text.Json;

namespace Renmevik.ViewModel.KeywordFilter
{
    public class FilterCheckBoxItemData : IKeywordFilterItemData
    {

        #region Data
        public event Action? CollapsedChanged;

        private bool m_isCollapsed = true;
        private bool m_isSelected = false;
        private bool m_hasChild = false;
        #endregion


        #region C_Tor
        public FilterCheckBoxItemData(int lvl, string value, int docCount, string fullPath)
        {
            Level = lvl;
            Value = value;
            ItemCount = docCount;
            FullPath = fullPath;
            // Search compares against a normalized query, so the row keeps a normalized copy of
            // its value.
            NormalizedValue = StringComparer.RemoveDiacritics(value);
        }
        #endregion

        #region Properties
        public bool IsVisible { get; set; }

        public bool IsCollapsedInSearch { get; set; }

        public bool HasChildInSearch { get; set; }

        public int Level { get; set; }

        public bool HidedBySelection => false;

        public bool ChidrenAreHidded => false;

        public int ItemCount { get; set; }

        public string FullPath { get; set; }

        public string NormalizedValue { get; set; }

        public bool HasChild
        {
            // In searched mode, only children that match the search count.
            get => InSearch ? HasChildInSearch : m_hasChild;
            set => m_hasChild = value;
        }

        public bool ShowCheckbox => true;

        public FilterCheckBoxItemsData Parent { get; set; }
        public IKeywordFilterItemsData ParentInterface => Parent;

        public bool IsSelected
        {
            get => m_isSelected;
            set
            {
                // The early return stops reentry when the parent unticks this row while removing
                // it. Otherwise the change is pushed to the parent, which updates the context list
                // and raises SelectedChanged.
                if (value == m_isSelected) return;
                m_isSelected = value;
                if (m_isSelected)
                    Parent.AddSelectedKeyword(new KeywordSelectedData { FullPath = FullPath, Value = Value });
                else
                    Parent.RemoveSelectedKeyword(new KeywordSelectedData { FullPath = FullPath, Value = Value });
            }
        }

        public bool IsCollapsed
        {
            // A row without children never reports itself as collapsed, whatever its stored flag
            // says.
            get => InSearch ? IsCollapsedInSearch && HasChildInSearch : m_isCollapsed && HasChild;
            set
            {
                bool diffFromCurrent;
                if (InSearch)
                {
                    diffFromCurrent = value != IsCollapsedInSearch;
                    IsCollapsedInSearch = value;
                }
                else
                {
                    diffFromCurrent = value != m_isCollapsed;
                    m_isCollapsed = value;
                }

                // The comparison uses the stored flag rather than the getter, so the event fires
                // even for a childless row whose flag flips.
                if (diffFromCurrent)
                    CollapsedChanged?.Invoke();
            }
        }

        public string Value { get; set; }


        private bool InSearch => Parent.FilterState == IKeywordFilterItemsData.FilterStateEnum.Searched;
        #endregion


        #region Methods
        public void OnKeywordClick(IKeywordFilterItemData keyword)
        {
            IsSelected = !IsSelected;
        }

        public int GetItemIndex()
        {
            return Parent.GetItemIndex(this);
        }
        #endregion
    }
}
