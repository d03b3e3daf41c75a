#nullable enable
using System;
namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Describe an hierarchical item with name, levels and child.
/// </summary>
public interface IKeywordFilterItemData
{
    /// <summary>
    /// Keyword level from 1 to 5
    /// </summary>
    int Level { get; set; }
    /// <summary>
    /// Determine if the item is hidden because of a selection
    /// </summary>
    bool HidedBySelection { get; }
    /// <summary>
    /// Determine if the children are hidden because of a selection 
    /// </summary>
    bool ChidrenAreHidded { get; }
    /// <summary>
    /// Document count
    /// </summary>
    int ItemCount { get; set; }
    /// <summary>
    /// If true the keyword is a member of selected keywords and it's children are not filtered
    /// </summary>
    bool IsSelected { get; set; }
    /// <summary>
    /// The whole path as string 
    /// </summary>
    string FullPath { get; set; }
    /// <summary>
    /// If true the keyword does not display the arrow (to expand to next keyword level) nor the related grid children
    /// </summary>
    bool HasChild { get; set; }
    /// <summary>
    /// Check if this is or not for the search list
    /// </summary>
    bool ShowCheckbox { get; }
    /// <summary>
    /// If true expand to the next level, else collapse the child grid
    /// </summary>
    bool IsCollapsed { get; set; }
    /// <summary>
    /// Displayed as the keyword cell value in the Grid
    /// </summary>
    string Value { get; set; }
    /// <summary>
    /// Convert a regular word into a normalized value in C#
    /// </summary>
    string NormalizedValue { get; set; }

    /// <summary>
    /// Keyword behavior, second interface
    /// </summary>
    /// <param name="keyword">The keyword selected</param>
    void OnKeywordClick(IKeywordFilterItemData keyword);
    /// <summary>
    /// For sorting purposes
    /// </summary>
    /// <returns></returns>
    int GetItemIndex();
    /// <summary>
    /// The keyword interface to send it to the main inteface
    /// </summary>
    IKeywordFilterItemsData? ParentInterface { get; }
}
