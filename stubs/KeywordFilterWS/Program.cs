// Stand-in for the keyword filter web service, which this project cannot have: answers
// POST /BlazorCommonWS/GetFilteringKeyword with rows computed from a JSON data file (the setting
// DataFile, by default data.json beside this file) and the request.
using System.Text.Json;
using BlazorAppsServer;
using Renmevik.ViewModel.KeywordFilter;

// Loads the data file once at start and answers the one mapped route. A bad token gives 401 and an
// unknown pool 403. Documents and segments are filtered by the request's keywords and logic, and
// each distinct path counts once per item. Rows come back in path order, or 204 when there are
// none.
var builder = WebApplication.CreateBuilder(args);
var dataFile = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), JsonSerializerOptions.Web)!;
var app = builder.Build();

app.MapPost("/BlazorCommonWS/GetFilteringKeyword", (GetKeywordFilterRequest request) =>
{
    Console.WriteLine(JsonSerializer.Serialize(request));
    if (!data.Tokens.Contains(request.securityToken))
        return Results.StatusCode(StatusCodes.Status401Unauthorized);
    var pool = data.Pools.FirstOrDefault(p => p.Id == request.poolId);
    if (pool is null)
        return Results.StatusCode(StatusCodes.Status403Forbidden);

    var documents = pool.Documents
        .Where(d => request.collectionId is null || d.CollectionId == request.collectionId)
        .Select(d => (d.Keywords, Segments: d.Segments.Where(s => Matches(s, request.segmentKeywords, request.segmentLogic)).ToList()))
        .Where(d => Matches(d.Keywords, request.documentKeywords, request.documentLogic)
                    && (request.segmentKeywords is not { Length: > 0 } || d.Segments.Count > 0))
        .ToList();
    var items = request.forDocument ? documents.Select(d => d.Keywords) : documents.SelectMany(d => d.Segments);
    var rows = items.SelectMany(paths => paths.Distinct(System.StringComparer.OrdinalIgnoreCase))
        .GroupBy(path => path, System.StringComparer.OrdinalIgnoreCase)
        .OrderBy(g => new KeywordSelectedData(g.Key), new KeywordSelectedPathComparer())
        .Select(g =>
        {
            var levels = g.Key.Split(IKeywordFilterService.SEPARATOR);
            return new KeywordFilterRawItem
            {
                Level1 = levels[0], Level2 = levels.ElementAtOrDefault(1), Level3 = levels.ElementAtOrDefault(2),
                Level4 = levels.ElementAtOrDefault(3), Level5 = levels.ElementAtOrDefault(4), documentCount = g.Count(),
            };
        })
        .ToList();
    return rows.Count == 0 ? Results.NoContent() : Results.Ok(rows);
});

app.Run();

// A keyword matches an item that has its path or a path below it; logic is IKeywordFilterService.LogicEnum.
static bool Matches(List<string> paths, string[]? keywords, ushort logic)
{
    if (keywords is not { Length: > 0 })
        return true;
    bool Has(string keyword) => paths.Any(p => p.Equals(keyword, StringComparison.OrdinalIgnoreCase)
                                            || p.StartsWith(keyword + IKeywordFilterService.SEPARATOR, StringComparison.OrdinalIgnoreCase));
    return (IKeywordFilterService.LogicEnum)logic switch
    {
        IKeywordFilterService.LogicEnum.AndAll => keywords.All(Has),
        IKeywordFilterService.LogicEnum.OrAll => keywords.Any(Has),
        _ => keywords.GroupBy(k => k.Split(IKeywordFilterService.SEPARATOR)[0], System.StringComparer.OrdinalIgnoreCase)
                     .All(category => category.Any(Has)),
    };
}

record Data(List<Guid> Tokens, List<Pool> Pools);
record Pool(long Id, List<Document> Documents);
record Document(long? CollectionId, List<string> Keywords, List<List<string>> Segments);
