/*
 * Declares the raw web-service call, which returns flat keyword rows for a pool, an optional
 * collection, a kind, the selected keywords, search terms and navigation state.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renmevik.ViewModel.KeywordFilter;

/// <summary>
/// Correspond to the proxy class with the web service
/// </summary>
public interface IKeywordFilterWSClient
{
    public Task<IList<KeywordFilterRawItem>> GetKeywordFilterAsync(
        Guid securityToken,
        long poolId,
        long? collectionId,
        bool forDocument,
        List<string>? documentKeywords,
        List<string>? segmentKeywords,
        List<string>? searchList,
        ushort searchFilterSource,
        List<string>? header,
        List<string>? kws,
        List<bool>? isDoc,
        ushort documentLogic,
        ushort segmentLogic
    );

  
}
