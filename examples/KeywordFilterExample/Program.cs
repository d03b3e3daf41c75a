// Example host: joins the library's classes as a host page does, loads one keyword tree, prints it,
// then ticks and sends the given keywords.
// Arguments: [service address] pool-id doc|seg [keyword paths, backslash-separated]...
// Without an address argument the setting KEYWORD_FILTER_WS (environment) gives it.
using Microsoft.Extensions.DependencyInjection;
using Renmevik.ViewModel.KeywordFilter;

var rest = args.ToList();
string? address = Environment.GetEnvironmentVariable("KEYWORD_FILTER_WS");
if (Uri.IsWellFormedUriString(rest[0], UriKind.Absolute))
{
    address = rest[0];
    rest.RemoveAt(0);
}
long poolId = long.Parse(rest[0]);
bool forSegment = rest[1] == "seg";

var services = new ServiceCollection();
services.AddSingleton<IKeywordFilterWSClient>(new DBContentServiceImp(new HttpClient { BaseAddress = new Uri(address!) }));
services.AddSingleton<ISecurityTokenProvider, SecurityTokenProvider>();
services.AddSingleton<IKeywordFilterService, KeywordFilterServiceImp>();
services.AddSingleton<ISelectedKeywordContext, SelectedKeywordContextImp>();
var provider = services.BuildServiceProvider();
var service = provider.GetRequiredService<IKeywordFilterService>();

var filter = new FilterCheckBox(new ConsoleMessenger(), provider);
var loaded = new TaskCompletionSource();
filter.OnMainStateChanged += state =>
{
    Console.WriteLine($"MainState: {state}");
    if (state != IKeywordFilter.MainStateEnum.Loading)
        loaded.TrySetResult();
};
filter.OnCanSendKeywordsChanged += canSend => Console.WriteLine($"Can send keywords: {canSend}");

service.ChangeChannelIdAndOrKind(poolId, null, forSegment, alsoLoad: false);
filter.InitIfNecessary();
service.ChangeSecurityToken(Guid.Empty); // no token: the provider sends its reserved test token
await loaded.Task;

filter.KeywordsInterface.CollapseAll(false);
foreach (var row in filter.KeywordsInterface)
    Console.WriteLine($"{new string(' ', 2 * (row.Level - 1))}{row.Value} ({row.ItemCount})");

filter.SelectKeywords(rest.Skip(2).Select(path => path.Split(IKeywordFilterService.SEPARATOR)).ToArray(), replaceKeyword: true);

class ConsoleMessenger : IParentMessenger
{
    public void SendSelectedKeywords(string[] docKeywords, string[] segKeywords, ushort documentLogic, ushort segmentLogic)
        => Console.WriteLine($"Sent: document [{string.Join(", ", docKeywords)}] segment [{string.Join(", ", segKeywords)}] logic {documentLogic}/{segmentLogic}");

    public Task<Guid> ResetSecurityToken() => Task.FromResult(Guid.Empty);

    public void SendNewMode(ushort filterLogic) { }
}
