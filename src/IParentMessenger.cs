#nullable enable
using System;
using System.Threading.Tasks;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
// * This interface defines the communication layer between the narc/document interface and the filterkeyword to proceed to the synchronisation
// * Implement a method "SendSelectedKeywords" that expose your own synchronisation (drilldown & keyword)
// * Implement ResetSecurityToken, a method to inform the keyword filter module of a change of token
// */
public interface IParentMessenger
{
    /// <summary>
    /// Sync and send drilldown keywords and truthee keywords to the parent interface (narc / document)
    /// </summary>
    /// <param name="docKeywords">The keywords selected in the doc interfaces</param>
    /// <param name="segKeywords">The keywords selected in the seg interfaces</param>
    /// <param name="documentLogic">The document keyword logic drilldown/keyword</param>
    /// <param name="segmentLogic">The segment keyword logic drilldown/keyword</param>
    void SendSelectedKeywords(string[] docKeywords, string[] segKeywords, ushort documentLogic, ushort segmentLogic);

    /// <summary>
    /// Method to coordinate between interfaces the reset of the token
    /// </summary>
    /// <returns>The new token in the narc/document interface</returns>
    Task<Guid> ResetSecurityToken();
    /// <summary>
    /// filterLogic is a LogicEnum value cast to ushort.
    /// </summary>
    void SendNewMode(ushort filterLogic);
}
