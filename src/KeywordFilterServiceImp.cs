/*
 * Holds the pool, collection, kind and source settings, and turns a KeywordServiceData request
 * into a web-service call that uses the provider's current token. GetEnumerable flattens the
 * returned rows into hierarchical items in a single pass. It remembers the last name seen at each
 * of the first four levels and emits an item only when a level differs, so a shared prefix is
 * emitted once. ChangeSecurityToken marks the service ready and always raises
 * OnFilterServiceChanged. ChangeChannelIdAndOrKind raises that event only when alsoLoad is true.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Renmevik.ViewModel.KeywordFilter;

public class KeywordFilterServiceImp : IKeywordFilterService
{
    public const int MAX_KEYWORDS_AMOUNT = 6;
    public event Action? OnFilterServiceChanged;
    
    #region Constructor
    private IKeywordFilterWSClient m_wsClient;
    private ISecurityTokenProvider m_tokenProvider;

    public KeywordFilterServiceImp(IKeywordFilterWSClient wsClient, ISecurityTokenProvider tokenProvider)
    {
        m_wsClient = wsClient;
        m_tokenProvider = tokenProvider;
    }
    #endregion
    public long PoolId { get; set; }
    public ushort SearchFilterSource { get; set; }
    public bool IsReady { get; private set; } 
    public long? CollectionId { get; set; }
    public IKeywordFilterService.KindEnum Kind { get; set; }
    public ISecurityTokenProvider SecurityTokenProvider { get { return m_tokenProvider; } }

    public void ChangeSecurityToken(Guid newToken)
    {
        this.SecurityTokenProvider.SecurityToken = newToken;
        IsReady = true;
        OnFilterServiceChanged?.Invoke();
    }

    public void ChangeChannelIdAndOrKind(long? channelId, long? collectionId, bool? forSegment, bool alsoLoad)
    {
        // If all three arguments are null, nothing changes and no event is raised.
        if (channelId == null && forSegment == null && collectionId == null)
            return;
        // The early return needs all three values to be non-null and equal to the current ones.
        // forSegment true maps to 1 (Segment) and false to 0 (Document). If collectionId is null,
        // the check is skipped: a channelId of 7 with PoolId already 7 is reassigned, and the
        // event still fires when alsoLoad is set.
        if (channelId != null && channelId == PoolId && collectionId != null && collectionId == CollectionId && forSegment != null && (forSegment == true ? 1 : 0) == (int)Kind)
            return;

        if (channelId != null)
            PoolId = channelId.Value;
        if (forSegment != null) 
            Kind = forSegment.Value ? IKeywordFilterService.KindEnum.Segment : IKeywordFilterService.KindEnum.Document;
        if (collectionId != null)
            CollectionId = collectionId;

        if (alsoLoad)
            OnFilterServiceChanged?.Invoke();
    }
    
    public async Task<IEnumerable<T>> GetKeywordFilterAsync<T>(IKeywordFilterService.KeywordServiceData data) where T : IKeywordFilterItemData
    {
        try
        {
            // The Document kind is sent as forDocument true, and Segment as false.
            var rawData = await m_wsClient.GetKeywordFilterAsync(
                m_tokenProvider.SecurityToken,
                PoolId,
                CollectionId,
                Kind == IKeywordFilterService.KindEnum.Document,
                data.DocumentKeywords,
                data.SegmentKeywords,
                data.SearchList,
                SearchFilterSource,
                data.NavigationHeader,
                data.NavigationKeyword,
                data.NavigationIsDoc,
                data.DocumentLogic,
                data.SegmentLogic
                ).ConfigureAwait(false);

            // GetEnumerable is a lazy iterator. Rows are converted only when the caller
            // enumerates, so conversion errors surface there, outside this try block.
            return GetEnumerable<T>(rawData);

        }
        catch (Exception)
        {
            throw;
        }

    }

    #region simplify names
    /// <summary>
    /// LOOP - Give Names
    /// Simplify names this method will only happen once
    /// </summary>
    /// <param name="rawData">The raw data to format</param>
    /// <returns>Formatted data as an Enumerator</returns>
    private static IEnumerable<T> GetEnumerable<T>(IEnumerable<KeywordFilterRawItem> rawData) where T : IKeywordFilterItemData
    {
        string currentLvl1 = string.Empty;
        string currentLvl2 = string.Empty;
        string currentLvl3 = string.Empty;
        string currentLvl4 = string.Empty;

        foreach (var item in rawData)
        {
            // The comparison ignores case and accents, so a row whose Level1 is "Été" after one
            // with "ete" is not emitted again. An empty Level1 in the first row matches the
            // initial empty string and yields no level-1 item.
            if (StringComparer.Compare_String_CI_AI(item.Level1, currentLvl1) != 0)
            {
                // T needs a public constructor taking (level, value, count, fullPath), otherwise
                // Activator throws. The count is kept only when the row ends at this level.
                // Example: rows (A,B) with count 3 and (A,C) with count 5 yield A with count 0, B
                // with count 3 and path "A\B", then C with count 5 and path "A\C".
                yield return (T)Activator.CreateInstance(typeof(T), 1, item.Level1, string.IsNullOrEmpty(item.Level2) ? item.documentCount : 0,  FullPathJoin(item.Level1)); 
                // Clearing the deeper levels makes a repeated child name under a new parent be
                // emitted again.
                currentLvl1 = item.Level1!;
                currentLvl2 = string.Empty;
                currentLvl3 = string.Empty;
                currentLvl4 = string.Empty;
            }

            if (!string.IsNullOrEmpty(item.Level2))
            {
                if (StringComparer.Compare_String_CI_AI(item.Level2, currentLvl2) != 0)
                {
                    // The path uses the remembered level-1 spelling from the first matching row,
                    // not this row's spelling.
                    yield return (T)Activator.CreateInstance(typeof(T), 2, item.Level2, string.IsNullOrEmpty(item.Level3) ? item.documentCount : 0, FullPathJoin(currentLvl1, item.Level2));
                    currentLvl2 = item.Level2 ?? string.Empty;
                    currentLvl3 = string.Empty;
                    currentLvl4 = string.Empty;
                }

                if (!string.IsNullOrEmpty(item.Level3))
                {
                    if (StringComparer.Compare_String_CI_AI(item.Level3, currentLvl3) != 0)
                    {
                        yield return (T)Activator.CreateInstance(typeof(T), 3, item.Level3, string.IsNullOrEmpty(item.Level4) ? item.documentCount : 0, FullPathJoin(currentLvl1, currentLvl2, item.Level3));
                        currentLvl3 = item.Level3 ?? string.Empty;
                        currentLvl4 = string.Empty;
                    }

                    if (!string.IsNullOrEmpty(item.Level4))
                    {
                        if (StringComparer.Compare_String_CI_AI(item.Level4, currentLvl4) != 0)
                        {
                            yield return (T)Activator.CreateInstance(typeof(T), 4, item.Level4, string.IsNullOrEmpty(item.Level5) ? item.documentCount : 0, FullPathJoin(currentLvl1, currentLvl2, currentLvl3, item.Level4));
                            currentLvl4 = item.Level4 ?? string.Empty;
                        }

                        if (!string.IsNullOrEmpty(item.Level5))
                        {
                            // Level 5 has no remembered value, so every row with a non-empty
                            // Level5 yields an item, and that item always carries the row's count.
                            yield return (T)Activator.CreateInstance(typeof(T), 5, item.Level5, item.documentCount, FullPathJoin(currentLvl1, currentLvl2, currentLvl3, currentLvl4, item.Level5)); 
                        }
                    }

                }

            }
        }
    }

    /// <summary>
    /// Expects at least one value, which every caller supplies. FullPathJoin("A", "B", "C") gives
    /// "A\B\C".
    /// </summary>
    private static string FullPathJoin(params string[] values)
    {
        var builder = new StringBuilder(values[0]);

        for (int i = 1; i < values.Length; i++)
        {
            builder.Append(IKeywordFilterService.SEPARATOR).Append(values[i]);
        }

        return builder.ToString();
    }
    #endregion
}
