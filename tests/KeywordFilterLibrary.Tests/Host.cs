using System.Net;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Renmevik.ViewModel.KeywordFilter;

namespace KeywordFilterLibrary.Tests;

/// <summary>
/// The web service's side of HTTP: answers every request with the rows or status a test sets and
/// records each request body.
/// </summary>
public sealed class FakeWebService : HttpMessageHandler
{
    public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
    public string Body { get; set; } = "[]";
    public List<JsonElement> Requests { get; } = new();

    /// <summary>Answers one row per path ("A\B"), with its document count.</summary>
    public void Answer(params (string Path, int Count)[] rows)
    {
        Body = JsonSerializer.Serialize(rows.Select(row =>
        {
            var levels = row.Path.Split('\\');
            string? Level(int i) => i < levels.Length ? levels[i] : null;
            return new KeywordFilterRawItem { Level1 = Level(0), Level2 = Level(1), Level3 = Level(2), Level4 = Level(3), Level5 = Level(4), documentCount = row.Count };
        }));
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add(JsonDocument.Parse(await request.Content!.ReadAsStringAsync(cancellationToken)).RootElement.Clone());
        return new HttpResponseMessage(Status) { Content = new StringContent(Body, Encoding.UTF8, "application/json") };
    }
}

/// <summary>The host page's side: records what the filter sends it.</summary>
public sealed class RecordingMessenger : IParentMessenger
{
    public List<(string[] Doc, string[] Seg, ushort DocLogic, ushort SegLogic)> Sent { get; } = new();
    public Guid NewToken { get; } = Guid.NewGuid();

    public void SendSelectedKeywords(string[] docKeywords, string[] segKeywords, ushort documentLogic, ushort segmentLogic)
        => Sent.Add((docKeywords, segKeywords, documentLogic, segmentLogic));

    public Task<Guid> ResetSecurityToken() => Task.FromResult(NewToken);

    public void SendNewMode(ushort filterLogic) { }
}

/// <summary>
/// Joins the real classes as a host page does: one ServiceCollection per filter, the selected
/// keyword context shared between the document and segment filters.
/// </summary>
public sealed class Host
{
    public FakeWebService Web { get; } = new();
    public RecordingMessenger Messenger { get; } = new();
    public IServiceProvider Provider { get; }
    public IKeywordFilterService Service => Provider.GetRequiredService<IKeywordFilterService>();
    public ISelectedKeywordContext Context => Provider.GetRequiredService<ISelectedKeywordContext>();
    public FilterCheckBox Filter { get; }
    public List<IKeywordFilter.MainStateEnum> States { get; } = new();
    public List<bool> CanSend { get; } = new();

    public Host(ISelectedKeywordContext? sharedContext = null)
    {
        var services = new ServiceCollection();
        services.AddSingleton<IKeywordFilterWSClient>(new DBContentServiceImp(new HttpClient(Web) { BaseAddress = new Uri("http://localhost:5000") }));
        services.AddSingleton<ISecurityTokenProvider, SecurityTokenProvider>();
        services.AddSingleton<IKeywordFilterService, KeywordFilterServiceImp>();
        services.AddSingleton(sharedContext ?? new SelectedKeywordContextImp());
        Provider = services.BuildServiceProvider();
        Filter = new FilterCheckBox(Messenger, Provider);
        Filter.OnMainStateChanged += States.Add;
        Filter.OnCanSendKeywordsChanged += CanSend.Add;
    }

    /// <summary>The host's start: pool and kind, InitIfNecessary, then the token that loads.</summary>
    public Task Start(long pool = 7, long? collection = null, bool forSegment = false)
    {
        Service.ChangeChannelIdAndOrKind(pool, collection, forSegment, alsoLoad: false);
        Filter.InitIfNecessary();
        return Settle(() => Service.ChangeSecurityToken(Guid.Empty));
    }

    /// <summary>Runs an action that starts a load and waits until that load has ended.</summary>
    public async Task Settle(Action startLoad)
    {
        var ended = new TaskCompletionSource();
        void OnState(IKeywordFilter.MainStateEnum state)
        {
            if (state != IKeywordFilter.MainStateEnum.Loading)
                ended.TrySetResult();
        }
        Filter.OnMainStateChanged += OnState;
        startLoad();
        await ended.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Filter.OnMainStateChanged -= OnState;
    }

    public FilterCheckBoxItemData Item(string fullPath) => Filter.Keywords.GetKeywordListWithFilter("", int.MaxValue).Cast<FilterCheckBoxItemData>().Single(i => i.FullPath == fullPath);

    public string[] Visible() => Filter.KeywordsInterface.Select(i => i.FullPath).ToArray();
}
