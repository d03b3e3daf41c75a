/*
 * Sends a keyword-filter request to the web service over the injected HttpClient and turns the
 * HTTP status into either a list of raw keyword rows or a FilterWSException. The constructor sets
 * a 300-second timeout on that client. GetKeywordFilterAsync packs its arguments into a request
 * object, turning null or empty lists into null arrays, and posts it as JSON. A 200 response is
 * deserialized, a 204 gives an empty list, and any other status goes to
 * HandleErrorsAndThrowException, which throws on every path.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Renmevik.ViewModel.KeywordFilter;

public class DBContentServiceImp : IKeywordFilterWSClient
{
    public const int TIMEOUT_FOR_WS_CALLS_IN_SEC = 300;
    private readonly HttpClient m_httpClient;

    public DBContentServiceImp(HttpClient httpClient)
    {
        m_httpClient = httpClient;
        // HttpClient refuses a Timeout change after it has sent its first request, so the client
        // passed in must still be unused.
        m_httpClient.Timeout = new TimeSpan(0, 0, TIMEOUT_FOR_WS_CALLS_IN_SEC);
    }

    /// <summary>
    /// Null and zero-count collections both become null, so an empty documentKeywords list is sent
    /// as null rather than as an empty array.
    /// </summary>
    private static T[]? GetArrayOrNull<T>(ICollection<T>? data)
    {
        if (data is null || data.Count is 0)
            return null;
        return data.ToArray();
    }

    public async Task<IList<KeywordFilterRawItem>> GetKeywordFilterAsync(
                        Guid securityToken,
                        long poolId,
                        long? collectionId,
                        bool forDocument,
                        List<string>? documentKeywords,
                        List<string>? segmentKeywords,
                        List<string>? searchList,
                        ushort searchFilterSource,
                        List<string>? navigationHeader,
                        List<string>? navigationkeyword,
                        List<bool>? navigationIsDoc,
                        ushort documentLogic,
                        ushort segmentLogic)
    {
        BlazorAppsServer.GetKeywordFilterRequest request = new()
        {
            securityToken = securityToken,
            poolId = poolId,
            forDocument = forDocument,
            collectionId = collectionId,
            documentKeywords = GetArrayOrNull(documentKeywords),
            segmentKeywords = GetArrayOrNull(segmentKeywords),
            searchList = GetArrayOrNull(searchList),
            navigationHeader = GetArrayOrNull(navigationHeader),
            navigationIsDoc = GetArrayOrNull(navigationIsDoc),
            navigationKeyword = GetArrayOrNull(navigationkeyword),
            documentLogic = documentLogic,
            segmentLogic = segmentLogic,
            searchFilterSource = searchFilterSource
        };

        using var response = await m_httpClient.PostAsJsonAsync("/BlazorCommonWS/GetFilteringKeyword", request).ConfigureAwait(false);
        var status   = response.StatusCode;

        switch ((int)status)
        {
            case 200:
                try
                {
                    // Any deserialization failure is wrapped, so callers only see a
                    // FilterWSException with ErrorKind.InternalError.
                    return await response.Content.ReadFromJsonAsync<List<KeywordFilterRawItem>>().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    throw new FilterWSException(ex);
                }
            // NO RESULTS FOUND BUT IT'S OK
            case 204:
                // A 204 carries no body, so an empty list is returned instead of trying to
                // deserialize.
                return new List<KeywordFilterRawItem>();
            default:
                await HandleErrorsAndThrowException(response).ConfigureAwait(false);
                // The call above throws on every path, so this return only satisfies the compiler.
                return null!; // UNREACHED
        }
    }

    /// <summary>
    /// A 403 maps to NoAccessRights and a 401 to InvalidToken. Any other status, for example 500,
    /// becomes InternalError wrapping a message with the status and the response text.
    /// </summary>
    private static async Task HandleErrorsAndThrowException(HttpResponseMessage response)
    {
        var status = (int)response.StatusCode;
        Console.WriteLine("EXCEPTION -> status = {0}", status);

        if (status == 403)
            throw new FilterWSException(FilterWSException.ErrorKind.NoAccessRights);
        if (status == 401)
            throw new FilterWSException(FilterWSException.ErrorKind.InvalidToken);

        // The body is read only for the generic case, where it becomes part of the message.
        var responseTxt = response.Content is null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        throw new FilterWSException(new Exception(string.Format(
                                                              "The HTTP status code of the response was not expected ({0}). Msg = {1}",
                                                              status,
                                                              responseTxt)));
    }
}
