#nullable enable
using System;
using System.Collections.Generic;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Data shared
/// </summary>
public interface ISelectedKeywordContext
{
    /// <summary>
    /// Keywords selected in the Segment interface by drilldown
    /// </summary>
    List<KeywordSelectedData> DrilldownSegKeywords { get; }
    /// <summary>
    /// Keywords selected in the Document interface by drilldown
    /// </summary>
    List<KeywordSelectedData> DrilldownDocKeywords { get; }
    /// <summary>
    /// Keywords selected in the Segment interface by checkboxes
    /// </summary>
    List<KeywordSelectedData> CheckboxSegKeywords { get; }
    /// <summary>
    /// Keywords selected in the Document interface by checkboxes
    /// </summary>
    List<KeywordSelectedData> CheckboxDocKeywords { get; }
    /// <summary>     
    /// Keywords selected in the Document interface, no matter what interface      
    /// </summary>
    List<KeywordSelectedData> CurrentDocKeywords { get; }
    /// <summary>
    /// Keywords selected in the Segment interface, no matter what interface
    /// </summary>
    List<KeywordSelectedData> CurrentSegKeywords { get; }
    
    /// <summary>
    /// Logic for the filter in the Document interface
    /// </summary>
    IKeywordFilterService.LogicEnum DocLogic { get; set; }
    /// <summary>
    /// Logic for the filter in the Segment interface
    /// </summary>
    IKeywordFilterService.LogicEnum SegLogic { get; set; }

    /// <summary>
    /// Saves the actual data as the last sent state, then checks if the context changed
    /// </summary>
    /// <param name="hasContextChangedAction"></param>
    void SaveLastSendData(Action<bool> hasContextChangedAction);
    /// <summary>
    /// If the actual data is different than the last saved state, call hasContextChangedAction 
    /// </summary>
    /// <param name="hasContextChangedAction"></param>
    void CheckIfContextChanged(Action<bool> hasContextChangedAction);
}
