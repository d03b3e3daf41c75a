/*
 * Declares the contract for loading keyword filter items. It covers the document or segment kind,
 * the three ways of combining keywords, the request payload, and the pool, collection and source
 * settings. It also fixes the backslash separator that joins keyword levels into a path.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renmevik.ViewModel.KeywordFilter;

public interface IKeywordFilterService
{
    public enum KindEnum { Document, Segment };

    /// <summary>
    /// The numeric values 0, 1 and 2 are what gets sent as ushort document and segment logic, so
    /// reordering the members changes the request.
    /// </summary>
    public enum LogicEnum : ushort
    {
        AndWithOrInSameCategory, // 0 - A et (B ou C ou D)
        AndAll,    // 1 - A et B et C
        OrAll      // 2 - A ou B ou C
    };

    public class KeywordServiceData
    {
        public List<string> SearchList { get; set; }
        public List<string> NavigationHeader { get; set; }
        public List<string> NavigationKeyword { get; set; }
        public List<bool> NavigationIsDoc { get; set; }
        public List<string> DocumentKeywords { get; set; }
        public List<string> SegmentKeywords { get; set; }
        public ushort DocumentLogic { get; set; }
        public ushort SegmentLogic { get; set; }
    }

    event Action? OnFilterServiceChanged;
    bool IsReady { get; }
    long PoolId { get; set; }
    long? CollectionId { get; set; }
    ushort SearchFilterSource { get; set; }
    IKeywordFilterService.KindEnum Kind { get; set; }

    void ChangeSecurityToken(Guid newToken);
    void ChangeChannelIdAndOrKind(long? channelId, long? collectionId, bool? forSegment, bool alsoLoad);
    /// <summary>
    /// Joins levels into a FullPath such as "A\B\C". KeywordSelectedData splits on the same
    /// character.
    /// </summary>
    public const char SEPARATOR = '\\';
    // ManagedWSKeywordFilter 
    Task<IEnumerable<T>> GetKeywordFilterAsync<T>(KeywordServiceData data) where T : IKeywordFilterItemData;
}
