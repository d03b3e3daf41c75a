/*
 * Each job is driven through a Host. Loaded makes the fake web service answer Tree and waits for
 * the first load to end. The tests then tick, search, expand or send through the FilterCheckBox.
 * They check the request bodies FakeWebService recorded, the states and can-send flags the Host
 * collected, the selected keyword context and what the messenger received. Job7 joins two Hosts on
 * one context, and Job8 to Job10 call SecurityTokenProvider, KeywordSelectedPathComparer and
 * Versioning directly.
 */
using System.Text.Json;
using Renmevik.ViewModel.KeywordFilter;
using static Renmevik.ViewModel.KeywordFilter.IKeywordFilter;
using static Renmevik.ViewModel.KeywordFilter.IKeywordFilterService;

namespace KeywordFilterLibrary.Tests;

/// <summary>One test for each job of ../shared/JOBS.md, through the classes a host joins.</summary>
public class JobTests
{
    /// <summary>
    /// Tree has no row for Plants itself, only for Plants\Érable, so the loaded Plants parent gets
    /// an item count of 0, as Job1 asserts.
    /// </summary>
    public static readonly (string, int)[] Tree =
    {
        ("Animals", 5), ("Animals\\Cats", 3), ("Animals\\Cats\\Siamese", 1), ("Animals\\Dogs", 2), ("Plants\\Érable", 1),
    };

    /// <summary>
    /// Start's defaults are pool 7, no collection and the document kind; the returned host has
    /// finished its first load.
    /// </summary>
    public static async Task<Host> Loaded()
    {
        var host = new Host();
        host.Web.Answer(Tree);
        await host.Start();
        return host;
    }

    [Fact]
    public async Task Job1_LoadsTheTreeAndReloadsOnChanges()
    {
        var host = new Host();
        host.Web.Answer(Tree);
        // A drilldown segment keyword added before the start is sent with the very first request,
        // as segmentKeywords.
        host.Context.DrilldownSegKeywords.Add(new KeywordSelectedData("Colour\\Red"));
        await host.Start(pool: 7, collection: 3);

        Assert.Equal(new[] { MainStateEnum.Loading, MainStateEnum.Ready }, host.States);
        var request = host.Web.Requests.Single();
        // Start passes no token of its own, so the request carries the provider's default token,
        // the same one Job8 reads from a new SecurityTokenProvider.
        Assert.Equal("11111111-2222-3333-4444-555555555555", request.GetProperty("securityToken").GetString());
        Assert.Equal(7, request.GetProperty("poolId").GetInt64());
        Assert.Equal(3, request.GetProperty("collectionId").GetInt64());
        Assert.True(request.GetProperty("forDocument").GetBoolean());
        // With nothing ticked, documentKeywords goes out as JSON null rather than an empty array.
        Assert.Equal(JsonValueKind.Null, request.GetProperty("documentKeywords").ValueKind);
        Assert.Equal("Colour\\Red", request.GetProperty("segmentKeywords")[0].GetString());
        // The defaults are AndWithOrInSameCategory for the document logic and AndAll for the
        // segment logic.
        Assert.Equal((int)LogicEnum.AndWithOrInSameCategory, request.GetProperty("documentLogic").GetInt32());
        Assert.Equal((int)LogicEnum.AndAll, request.GetProperty("segmentLogic").GetInt32());

        // GetKeywordListWithFilter with an empty search lists the whole tree depth first, whatever
        // is collapsed, while Visible shows only the two top nodes because items start collapsed.
        var rows = host.Filter.Keywords.GetKeywordListWithFilter("", 100).Select(i => $"{i.Level} {i.Value} {i.ItemCount} {i.HasChild}");
        Assert.Equal(new[] { "1 Animals 5 True", "2 Cats 3 True", "3 Siamese 1 False", "2 Dogs 2 False", "1 Plants 0 True", "2 Érable 1 False" }, rows);
        Assert.Equal(new[] { "Animals", "Plants" }, host.Visible());

        // Each Settle waits for the state to leave Loading. Changing pool and kind with alsoLoad
        // gives request 1 with forDocument false, and the new token gives request 2.
        await host.Settle(() => host.Service.ChangeChannelIdAndOrKind(8, null, true, alsoLoad: true));
        var token = Guid.NewGuid();
        await host.Settle(() => host.Service.ChangeSecurityToken(token));
        Assert.Equal(8, host.Web.Requests[1].GetProperty("poolId").GetInt64());
        Assert.False(host.Web.Requests[1].GetProperty("forDocument").GetBoolean());
        Assert.Equal(token, host.Web.Requests[2].GetProperty("securityToken").GetGuid());
        Assert.Equal(MainStateEnum.Ready, host.Filter.MainState);
    }

    [Fact]
    public async Task Job2_BrowsesByExpandingAndCollapsing()
    {
        var host = await Loaded();
        // Expanding Animals shows its direct children only, because Cats stays collapsed and
        // Siamese stays hidden; Keywords.Count counts these four visible rows.
        host.Item("Animals").IsCollapsed = false;

        Assert.Equal(new[] { "Animals", "Animals\\Cats", "Animals\\Dogs", "Plants" }, host.Visible());
        Assert.Equal(4, host.Filter.Keywords.Count);
        var enumerated = new List<IKeywordFilterItemData>();
        foreach (var item in host.Filter.KeywordsInterface)
            enumerated.Add(item);
        // Enumerating with foreach and with ToList must give the same rows.
        Assert.Equal(enumerated, host.Filter.KeywordsInterface.ToList());

        // CollapseAll(false) opens all six nodes, and CollapseAll(true) goes back to the two top
        // ones.
        host.Filter.Keywords.CollapseAll(false);
        Assert.Equal(6, host.Filter.Keywords.Count);
        host.Filter.Keywords.CollapseAll(true);
        Assert.Equal(new[] { "Animals", "Plants" }, host.Visible());
    }

    [Fact]
    public async Task Job3_SearchesIgnoringCaseAndAccents()
    {
        var host = await Loaded();

        // Upper case and the accent still match Érable. Its ancestor Plants is kept so that the
        // match has a visible parent.
        host.Filter.Keywords.Search("ÉRAB");
        Assert.Equal(new[] { "Plants", "Plants\\Érable" }, host.Visible());
        Assert.Equal(2, host.Filter.Keywords.Count);

        host.Filter.Keywords.Search("");
        Assert.Equal(IKeywordFilterItemsData.FilterStateEnum.Unfiltered, host.Filter.Keywords.FilterState);
        Assert.Equal(new[] { "Animals", "Plants" }, host.Visible());
        // The search is on each item's own name: Siamese is left out although its full path
        // contains Cats.
        Assert.Equal(new[] { "Animals\\Cats" }, host.Filter.Keywords.GetKeywordListWithFilter("AT", 10).Select(i => i.FullPath));

        // Spaces around the search are trimmed, and a search of only spaces counts as no search.
        host.Filter.Keywords.Search(" érab ");
        Assert.Equal(new[] { "Plants", "Plants\\Érable" }, host.Visible());
        host.Filter.Keywords.Search("  ");
        Assert.Equal(IKeywordFilterItemsData.FilterStateEnum.Unfiltered, host.Filter.Keywords.FilterState);

        // The "cats" search stays in force across the reload, so the new Zoo\Cats row appears with
        // its Zoo parent while Zoo\Dogs stays hidden.
        host.Filter.Keywords.Search("cats");
        host.Web.Answer(Tree.Append(("Zoo\\Cats", 2)).Append(("Zoo\\Dogs", 2)).ToArray());
        await host.Settle(() => host.Service.ChangeSecurityToken(Guid.NewGuid()));
        Assert.Equal(new[] { "Animals", "Animals\\Cats", "Zoo", "Zoo\\Cats" }, host.Visible());
    }

    [Fact]
    public async Task Job4_TicksAndUnticksKeywords()
    {
        var host = await Loaded();
        // A click ticks the item just as setting IsSelected does. The context lists the paths in
        // path order, Cats before Dogs, and CanSend is raised once for the two ticks.
        var dogs = host.Item("Animals\\Dogs");
        dogs.OnKeywordClick(dogs);
        host.Item("Animals\\Cats").IsSelected = true;

        Assert.Equal(new[] { "Animals\\Cats", "Animals\\Dogs" }, host.Context.CheckboxDocKeywords.Select(k => k.FullPath));
        Assert.Equal(new[] { true }, host.CanSend);

        // A new KeywordSelectedData with the same path is enough to untick the item in the tree.
        host.Filter.Keywords.RemoveSelectedKeyword(new KeywordSelectedData("Animals\\Cats"));
        Assert.False(host.Item("Animals\\Cats").IsSelected);
        Assert.Equal(new[] { "Animals\\Dogs" }, host.Context.CheckboxDocKeywords.Select(k => k.FullPath));

        host.Filter.Keywords.ClearSelectedKeywords();
        Assert.False(dogs.IsSelected);
        Assert.Empty(host.Context.CheckboxDocKeywords);
        // CanSend turns false only when the last tick goes.
        Assert.Equal(new[] { true, false }, host.CanSend);

        // The handler is removed so that the later steps don't add to CanSend. After
        // SetStartingKeywords and the removal, the list is empty, so neither the Dogs tick nor the
        // unknown path remains.
        host.Filter.OnCanSendKeywordsChanged -= host.CanSend.Add;
        dogs.IsSelected = true;
        host.Filter.SetStartingKeywords(new[] { "Gone\\Path" }, Array.Empty<string>(), initTargetKeywords: true);
        host.Filter.Keywords.RemoveSelectedKeyword(new KeywordSelectedData("Gone\\Path"));
        Assert.Empty(host.Context.CheckboxDocKeywords);
    }

    [Fact]
    public async Task Job5_SendsTheSelectionToTheHost()
    {
        var host = await Loaded();
        // The drilldown segment keyword is sent alongside the ticked document keyword. After the
        // send, CanSend falls back to false because nothing differs from what was sent.
        host.Context.DrilldownSegKeywords.Add(new KeywordSelectedData("Colour\\Red"));
        host.Item("Plants\\Érable").IsSelected = true;
        host.Filter.SendKeywords();

        var sent = host.Messenger.Sent.Single();
        Assert.Equal(new[] { "Plants\\Érable" }, sent.Doc);
        Assert.Equal(new[] { "Colour\\Red" }, sent.Seg);
        Assert.Equal(((ushort)LogicEnum.AndWithOrInSameCategory, (ushort)LogicEnum.AndAll), (sent.DocLogic, sent.SegLogic));
        Assert.Equal(new[] { true, false }, host.CanSend);

        // The given segments are joined into one path. With replaceKeyword true, Dogs replaces
        // Érable and the selection is sent. With false, naming the already ticked Dogs again
        // unticks it, so the next send has no document keywords.
        host.Filter.SelectKeywords(new[] { new[] { "Animals", "Dogs" } }, replaceKeyword: true);
        Assert.Equal(new[] { "Animals\\Dogs" }, host.Messenger.Sent[1].Doc);
        Assert.False(host.Item("Plants\\Érable").IsSelected);
        host.Filter.SelectKeywords(new[] { new[] { "Animals", "Dogs" } }, replaceKeyword: false);
        Assert.Empty(host.Messenger.Sent[2].Doc);
    }

    [Fact]
    public async Task Job6_StartsFromGivenKeywordsAndContext()
    {
        var host = await Loaded();
        // The lower-case starting path still ticks Animals\Cats\Siamese, and the items along its
        // path are opened. reloadView makes request 1, which carries the given segment keyword.
        await host.Settle(() => host.Filter.SetStartingKeywords(new[] { "animals\\cats\\siamese" }, new[] { "Colour\\Red" }, initTargetKeywords: true, reloadView: true));

        Assert.True(host.Item("Animals\\Cats\\Siamese").IsSelected);
        Assert.Equal(new[] { "Animals", "Animals\\Cats", "Animals\\Cats\\Siamese", "Animals\\Dogs", "Plants" }, host.Visible());
        Assert.Equal("Colour\\Red", host.Web.Requests[1].GetProperty("segmentKeywords")[0].GetString());

        // InitContext sends nothing on its own; its values go out as one-element arrays with the
        // next load, here the one started by the token change.
        host.Filter.InitContext(new[] { "Header" }, new[] { "Kw" }, new[] { true }, new[] { "find" });
        await host.Settle(() => host.Service.ChangeSecurityToken(Guid.NewGuid()));
        var request = host.Web.Requests[2];
        Assert.Equal("Header", request.GetProperty("navigationHeader")[0].GetString());
        Assert.Equal("Kw", request.GetProperty("navigationKeyword")[0].GetString());
        Assert.True(request.GetProperty("navigationIsDoc")[0].GetBoolean());
        Assert.Equal("find", request.GetProperty("searchList")[0].GetString());
    }

    [Fact]
    public void Job7_ChangeLogicPutsTheCheckboxLogicOnTheFilterKind()
    {
        // Two Hosts share one context, as the document and segment filters of one page do; the
        // second is switched to the segment kind without loading.
        var context = new SelectedKeywordContextImp();
        var doc = new Host(context);
        var seg = new Host(context);
        seg.Service.ChangeChannelIdAndOrKind(7, null, forSegment: true, alsoLoad: false);

        // On the document filter, ChangeLogic leaves the logics at their defaults. It points the
        // current document list at the checkbox list and the current segment list at the drilldown
        // list.
        doc.Filter.ChangeLogic();
        Assert.Equal((LogicEnum.AndWithOrInSameCategory, LogicEnum.AndAll), (context.DocLogic, context.SegLogic));
        Assert.Same(context.CheckboxDocKeywords, context.CurrentDocKeywords);
        Assert.Same(context.DrilldownSegKeywords, context.CurrentSegKeywords);

        // On the segment filter, it sets the segment logic to AndWithOrInSameCategory and the
        // current segment list to the checkbox list. The segment filter's selected document
        // keywords are the context's checkbox document list.
        seg.Filter.ChangeLogic();
        Assert.Equal(LogicEnum.AndWithOrInSameCategory, context.SegLogic);
        Assert.Same(context.CheckboxSegKeywords, context.CurrentSegKeywords);
        Assert.Same(context.CheckboxDocKeywords, seg.Filter.SelectedDocKeywords);

        // With the document logic at OrAll, a send from the segment filter makes the current
        // document list the drilldown list.
        context.DocLogic = LogicEnum.OrAll;
        seg.Filter.SendKeywords();
        Assert.Same(context.DrilldownDocKeywords, context.CurrentDocKeywords);
    }

    [Fact]
    public async Task Job8_SecurityToken()
    {
        var host = new Host();
        // The filter's token reset goes through the host page's messenger.
        Assert.Equal(host.Messenger.NewToken, await host.Filter.ResetSecurityToken());

        var provider = new SecurityTokenProvider();
        Assert.Equal(new Guid("11111111-2222-3333-4444-555555555555"), provider.SecurityToken);
        var token = Guid.NewGuid();
        provider.SecurityToken = token;
        Assert.Equal(token, provider.SecurityToken);
    }

    [Fact]
    public void Job9_OrdersAndDisplaysKeywordPaths()
    {
        // Case and accents are ignored, so É sorts with e. "e" comes before "É\x" because a parent
        // precedes its child.
        var paths = new[] { "b", "É\\x", "A\\B", "e", "a" }.Select(p => new KeywordSelectedData(p)).ToList();
        paths.Sort(new KeywordSelectedPathComparer());

        Assert.Equal(new[] { "a", "A\\B", "b", "e", "É\\x" }, paths.Select(p => p.FullPath));
        // FullPathDisplay shows the path with slashes, and Value is its last segment.
        Assert.Equal("A/B", paths[1].FullPathDisplay);
        Assert.Equal("B", paths[1].Value);
    }

    [Fact]
    public void Job10_GivesTheIconPathOfTheLibrarysStaticAsset()
    {
        // The version goes into the query string and the icon name into the fragment of the
        // library's static asset path.
        var path = new Versioning("v3").GetSvgPath("search");

        Assert.Equal("../_content/KeywordFilterLibrary/img/icons-filter.svg?v3#search", path);
        Assert.Equal("KeywordFilterLibrary", typeof(Versioning).Assembly.GetName().Name);
        // This walks up from the test output folder to the folder that holds
        // src/KeywordFilterLibrary.csproj. It then checks that the SVG file the path points to
        // exists under src/wwwroot.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir!.FullName, "src", "KeywordFilterLibrary.csproj")))
            dir = dir.Parent;
        Assert.True(File.Exists(Path.Combine(dir.FullName, "src", "wwwroot", path.Split('?')[0].Replace("../_content/KeywordFilterLibrary/", ""))));
    }
}
