#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Share the keywords between all singleton of the interface
/// </summary>
public class SelectedKeywordContextImp : ISelectedKeywordContext
{
    /// <summary>
    /// Hold a copy of the last keywordselected data to compare with
    /// </summary>
    private LastSendKeywordData? m_lastSendData;
    /// <summary>
    /// Automatically save the last state for sending to other document/narc interface
    /// </summary>
    private bool m_oldSendState = false;

    /// <summary>
    /// Keywords selected in the Segment interface by drilldown
    /// </summary>
    public List<KeywordSelectedData> DrilldownSegKeywords { get; set; } = new List<KeywordSelectedData>();
    /// <summary>
    /// Keywords selected in the Document interface by drilldown
    /// </summary>
    public List<KeywordSelectedData> DrilldownDocKeywords { get; set; } = new List<KeywordSelectedData>();
    /// <summary>
    /// Keywords selected in the Segment interface by checkboxes
    /// </summary>
    public List<KeywordSelectedData> CheckboxSegKeywords { get; set; } = new List<KeywordSelectedData>();
    /// <summary>
    /// Keywords selected in the Document interface by checkboxes
    /// </summary>
    public List<KeywordSelectedData> CheckboxDocKeywords { get; set; } = new List<KeywordSelectedData>();
    /// <summary>     
    /// Keywords selected in the Document interface, no matter what interface      
    /// </summary>
    public List<KeywordSelectedData> CurrentDocKeywords
    {
        // Checkbox mode maps to the checkbox lists; any other logic (drilldown mode, OrAll) maps
        // to the drilldown lists.
        get
        {
            return DocLogic switch
            {
                IKeywordFilterService.LogicEnum.AndWithOrInSameCategory => CheckboxDocKeywords,
                _ => DrilldownDocKeywords
            };
        }
    }
    /// <summary>
    /// Keywords selected in the Segment interface, no matter what interface
    /// </summary>
    public List<KeywordSelectedData> CurrentSegKeywords
    {
        get
        {
            return SegLogic switch
            {
                IKeywordFilterService.LogicEnum.AndWithOrInSameCategory => CheckboxSegKeywords,
                _ => DrilldownSegKeywords
            };
        }
    }
    /// <summary>
    /// Logic for the filter in the Document interface
    /// </summary>
    public IKeywordFilterService.LogicEnum DocLogic { get; set; } = IKeywordFilterService.LogicEnum.AndAll;
    /// <summary>
    /// Logic for the filter in the Segment interface
    /// </summary>
    public IKeywordFilterService.LogicEnum SegLogic { get; set; } = IKeywordFilterService.LogicEnum.AndAll;

    /// <summary>
    /// Mode constants: drilldown ANDs all keywords, checkboxes OR within a category.
    /// </summary>
    private const IKeywordFilterService.LogicEnum DRILLDOWN_LOGIC = IKeywordFilterService.LogicEnum.AndAll;
    private const IKeywordFilterService.LogicEnum CHECKBOX_LOGIC = IKeywordFilterService.LogicEnum.AndWithOrInSameCategory;
    private const IKeywordFilterService.LogicEnum DEFAULT_LOGIC = IKeywordFilterService.LogicEnum.AndAll;

    /// <summary>
    /// Stores the current selection as the reference, then recomputes the flag, which normally
    /// drops to false and notifies.
    /// </summary>
    public void SaveLastSendData(Action<bool> hasContextChangedAction)
    {
        m_lastSendData = new LastSendKeywordData()
        {
            DocKeyword = KeywordSelectedListToStringArray(CurrentDocKeywords),
            SegKeyword = KeywordSelectedListToStringArray(CurrentSegKeywords),
            DocLogic   = (ushort)DocLogic,
            SegLogic   = (ushort)SegLogic,
        };

        // Must run after the snapshot so the change flag is reset against the new reference.
        CheckIfContextChanged(hasContextChangedAction);

    }

    public void CheckIfContextChanged(Action<bool> hasContextChangedAction)
    {
        var newData = new LastSendKeywordData()
        {
            DocKeyword = KeywordSelectedListToStringArray(CurrentDocKeywords),
            SegKeyword = KeywordSelectedListToStringArray(CurrentSegKeywords),
            DocLogic   = (ushort)DocLogic,
            SegLogic   = (ushort)SegLogic
        };

        bool newState = HasChangeInLastSendData(newData);

        // The callback fires only when the flag flips, not on every check.
        if (m_oldSendState != newState)
        {
            hasContextChangedAction?.Invoke(newState);
            m_oldSendState = newState;
        }
    }

    private bool HasChangeInLastSendData(LastSendKeywordData newData)
    {
        // Nothing sent yet: any selected keyword counts as a change, while an empty selection does
        // not.
        if (m_lastSendData == null)
            return (newData.DocKeyword?.Length > 0 || newData.SegKeyword?.Length > 0);

        return newData.HasChanges(m_lastSendData);
    }

    private static string[] KeywordSelectedListToStringArray(List<KeywordSelectedData> list)
    {
        // Order matters: the same keywords in another order count as a change.
        return list.Select(e => e.FullPath).ToArray();
    }

    private class LastSendKeywordData
    {
        public string[] DocKeyword { get; set; }
        public string[] SegKeyword { get; set; }
        public ushort DocLogic { get; set; }
        public ushort SegLogic { get; set; }

        public bool HasChanges(LastSendKeywordData other)
        {
            // A logic change only counts when keywords exist on that side; with none selected,
            // switching logic alone is no change.
            if (DocKeyword.Length > 0 && DocLogic != other.DocLogic)
                return true;

            if (SegKeyword.Length > 0 && SegLogic != other.SegLogic)
                return true;

            if (!DocKeyword.SequenceEqual(other.DocKeyword))
                return true;

            if (!SegKeyword.SequenceEqual(other.SegKeyword))
                return true;

            return false;
        }

    }
}
