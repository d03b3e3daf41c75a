#nullable enable
using System;
using System.Collections.Generic;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// This interface class inherit from ICollection of IKeywordFilterItemData
/// It should be implemented for the management between the WPF control and the View-Model. 
/// </summary>
public interface IKeywordFilterItemsData : ICollection<IKeywordFilterItemData>
{
    /// <summary>
    /// Deepest keyword level; matches the five levels of KeywordFilterRawItem.
    /// </summary>
    public static int MAX_KEYWORD_LEVEL = 5;

    public event Action HasChanged;
    public event Action OnDataReload;
    public event Action SelectedChanged;
    public event Action OnSearchReset;

    /// <summary>
    /// This collection is filled depending on the cascade-boxes selected.
    /// </summary>
    public List<KeywordSelectedData> SelectedSegKeywords { get; }
    /// <summary>
    /// This collection is filled depending on the cascade-boxes selected.
    /// </summary>
    public List<KeywordSelectedData> SelectedDocKeywords { get; }
    /// <summary>
    /// Look for items within the collection that contain or begin with the "searchText" parameter.
    /// If filter is done by the beginning of the sentence the filter should insensitive (not cap-sentitive).
    /// </summary>
    /// <param name="filter">A piece of sentence to look for.</param>
    /// <param name="maxItems">Maximum item to return, in other case returns all the items found.</param>
    /// <returns>A list of items whose contain the search.</returns>
    public List<IKeywordFilterItemData> GetKeywordListWithFilter(string filter, int maxItems);
    /// <summary>
    /// Unfiltered is 0, so a default value means no search is active.
    /// </summary>
    public enum FilterStateEnum { Unfiltered = 0, Searched };

    /// <summary>
    /// The property is filled depending on cascade-boxes and/or search box.
    /// When it's cascade-boxes, the data will be the category-name.
    /// When it's search-box, the data will be the "searchText" parameter.
    /// </summary>
    public FilterStateEnum FilterState { get; }
    /// <summary>
    /// Method to search from which items using a keyword-search.
    /// If the intput variable is null or empty, the property FilterState has to return to FilterStateEnum.Unfiltered.
    /// </summary>
    /// <param name="value">The search</param>
    public void Search(string value);
    /// <summary>
    /// Insert the same method used in the search-box. See "public void Search(string value)".
    /// </summary>
    public string SearchValue { get; }
    /// <summary>
    /// The parameter returns its parent. This interface returns the keyword-filter main interface.
    /// </summary>
    public IKeywordFilter ParentInterface { get; }
    /// <summary>
    /// The property is used to know when the interface needs to collapse/expand all cascade-boxes.
    /// </summary>
    public bool IsAllCollapse { get; set; }
    /// <summary>
    /// The method collapses/expands all cascade-boxes depending on the input parameter.
    /// </summary>
    public void CollapseAll(bool collapse);
    /// <summary>
    /// Depending on the cascade-box or search state, all selected keywords must reset to "unselected".
    /// </summary>
    public void ClearSelectedKeywords();

    /// <summary>
    /// Removing a selected keyword from the data that's stored in the interface
    /// Why? Normally we don't, but in keyword search there needs to be a sync with drilldown
    /// Chances Docu + Seg keywords reset to null are high
    /// </summary>
    /// <param name="keyword">The keyword to remove</param>
    public void RemoveSelectedKeyword(KeywordSelectedData keyword);
}
