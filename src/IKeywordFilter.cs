#nullable enable
using System;
using System.Collections.Generic;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Defines what a keyword filter should implement
/// </summary>
public interface IKeywordFilter
{
    /// <summary>
    /// MainStateEnum.NotLoaded is 0, so a default value means not loaded.
    /// </summary>
    public enum MainStateEnum { NotLoaded = 0, Loading, Updating, NoAccess, Disconnected, OddError, Ready }
    public event Action<MainStateEnum> OnMainStateChanged;
    /// <summary>
    /// Receives true when the selection differs from what was last sent, false when it matches
    /// again.
    /// </summary>
    public event Action<bool> OnCanSendKeywordsChanged;
    
    /// <summary>
    /// The keywords selected on the Document interface
    /// </summary>
    List<KeywordSelectedData> SelectedDocKeywords { get; }
    /// <summary>
    /// The keywords selected on the Segment interface
    /// </summary>
    List<KeywordSelectedData> SelectedSegKeywords { get; }
    /// <summary>
    /// DefaultLogic if something goes wrong
    /// </summary>
    IKeywordFilterService.LogicEnum DefaultLogic { get; }
    /// <summary>
    /// Virtual list id used to sync filter panel with virtual list search results
    /// </summary>
    string VirtualListId { get; }
    /// <summary>
    /// If true the interface is on document, else it is for segment
    /// </summary>
    bool IsForDocument { get; }
    /// <summary>
    /// If true, groups up the selection of keyword by their main category
    /// </summary>
    public bool GroupSelectedByCategory { get; }
    /// <summary>
    /// Main interface state
    /// </summary>
    IKeywordFilter.MainStateEnum MainState { get; }
    /// <summary>
    /// Holds the keywords as keyword interface
    /// </summary>
    IKeywordFilterItemsData KeywordsInterface { get; }

    /// <summary>
    /// Send the selected keyword to the shared datacontext
    /// </summary>
    void SendKeywords();
    /// <summary>
    /// Changes the keyword logic in the scenario the keyword is not already grouped
    /// </summary>
    void ChangeLogic();
    /// <summary>
    /// This method is called by ActivationTasks after UI with native menu is load
    /// </summary>
    void InitIfNecessary();
}
