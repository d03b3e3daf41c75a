/*
 * Request payload for keyword filtering. The base holds the security token, the pool id and
 * whether the filter is for documents. The derived request adds navigation context, document and
 * segment keyword paths, a search list, numeric logic codes and an optional collection id.
 */
namespace BlazorAppsServer
{
    public class KeywordFilterRequestBase
    {
        public Guid securityToken { get; set; }
        public long poolId { get; set; }
        public bool forDocument { get; set; }
    }

    /// <summary>
    /// Represents a request for filtering keywords.
    /// </summary>
    public class GetKeywordFilterRequest : KeywordFilterRequestBase
    {
        public string[]? navigationHeader { get; set; }
        public string[]? navigationKeyword { get; set; }
        public bool[]? navigationIsDoc { get; set; }
        public string[]? documentKeywords { get; set; }
        public string[]? segmentKeywords { get; set; }
        public string[]? searchList { get; set; }
        public UInt16 searchFilterSource { get; set; }
        public UInt16 segmentLogic { get; set; }
        public UInt16 documentLogic { get; set; }
        public long? collectionId { get; set; }

    }
}
