/*
 * Checks the rules under the jobs. It covers how DBContentServiceImp turns HTTP answers into
 * FilterWSException kinds, how a 204 answer and deep or repeated rows load, when
 * ChangeChannelIdAndOrKind raises a change, when the selected keyword context reports one, and how
 * keyword paths compare. Some tests build a Host as JobTests does; others call
 * DBContentServiceImp, KeywordFilterServiceImp or SelectedKeywordContextImp directly.
 */
using System.Net;
using Renmevik.ViewModel.KeywordFilter;
using static Renmevik.ViewModel.KeywordFilter.IKeywordFilterService;

namespace KeywordFilterLibrary.Tests;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// The call's arguments are fixed, so only the fake's status and body vary between cases.
    /// </summary>
    private static Task<IList<KeywordFilterRawItem>> Call(FakeWebService web)
        => new DBContentServiceImp(new HttpClient(web) { BaseAddress = new Uri("http://localhost:5000") })
            .GetKeywordFilterAsync(Guid.Empty, 1, null, true, null, null, null, 0, null, null, null, 0, 0);

    /// <summary>
    /// 401 becomes InvalidToken and 403 NoAccessRights. A 500, or a 200 whose body is not JSON,
    /// becomes InternalError.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, "[]", "InvalidToken")]
    [InlineData(HttpStatusCode.Forbidden, "[]", "NoAccessRights")]
    [InlineData(HttpStatusCode.InternalServerError, "boom", "InternalError")]
    [InlineData(HttpStatusCode.OK, "not json", "InternalError")]
    public async Task WebServiceErrorsBecomeFilterWSExceptionKinds(HttpStatusCode status, string body, string kind)
    {
        var web = new FakeWebService { Status = status, Body = body };

        var error = await Assert.ThrowsAsync<FilterWSException>(() => Call(web));
        Assert.Equal(kind, error.Error.ToString());
    }

    [Fact]
    public async Task NoContentEmptiesTheLoadedTree()
    {
        var host = await JobTests.Loaded();
        // A 204 with an empty body clears the loaded tree and still ends in Ready rather than an
        // error state.
        host.Web.Status = HttpStatusCode.NoContent;
        host.Web.Body = "";

        await host.Settle(() => host.Service.ChangeSecurityToken(Guid.NewGuid()));
        Assert.Empty(host.Visible());
        Assert.Equal(IKeywordFilter.MainStateEnum.Ready, host.Filter.MainState);
    }

    [Fact]
    public async Task LoadEmitsEveryLevelAndRepeatsNamesUnderANewParent()
    {
        var host = new Host();
        // "A" and "a" join under one A node, and every level between gets its own row with count
        // 0. W and V stay in the order received, and X appears again as a new row under B.
        host.Web.Answer(("A\\X\\Y\\Z\\W", 2), ("a\\X\\Y\\Z\\V", 4), ("B\\X", 1));
        await host.Start();

        var rows = host.Filter.Keywords.GetKeywordListWithFilter("", 100).Select(i => $"{i.FullPath} {i.ItemCount}");
        Assert.Equal(new[] { "A 0", "A\\X 0", "A\\X\\Y 0", "A\\X\\Y\\Z 0", "A\\X\\Y\\Z\\W 2", "A\\X\\Y\\Z\\V 4", "B 0", "B\\X 1" }, rows);
    }

    [Theory]
    [InlineData(7L, 3L, true, false)]       // all three given and unchanged: skipped
    [InlineData(null, null, null, false)]   // nothing given: skipped
    [InlineData(7L, null, true, true)]      // one value missing: applied again and reloaded
    [InlineData(7L, 3L, false, true)]       // kind changed
    public void ChangeChannelIdAndOrKindSkipsOnlyWhenNothingChanges(long? pool, long? collection, bool? forSegment, bool reloads)
    {
        // The state starts at pool 7, collection 3 and segment kind; only the second call's change
        // events are counted.
        var service = new KeywordFilterServiceImp(new DBContentServiceImp(new HttpClient()), new SecurityTokenProvider());
        service.ChangeChannelIdAndOrKind(7, 3, true, alsoLoad: false);
        int loads = 0;
        service.OnFilterServiceChanged += () => loads++;

        service.ChangeChannelIdAndOrKind(pool, collection, forSegment, alsoLoad: true);
        Assert.Equal(reloads ? 1 : 0, loads);
        // A null pool or collection leaves the stored value as it was: row three still reads
        // collection 3 yet counts as a reload. A forSegment of false gives Document, and true or
        // null gives Segment.
        Assert.Equal((7L, (long?)3, forSegment == false ? KindEnum.Document : KindEnum.Segment), (service.PoolId, service.CollectionId, service.Kind));
    }

    [Fact]
    public void SelectedContextReportsOnlyRealChanges()
    {
        // Trace: an empty context reports nothing. Ticking A reports true, and SaveLastSendData
        // marks it as sent, reporting false. A segment logic change without segment keywords
        // reports nothing, while a document logic change reports true. Saving after B is added
        // reports false, and reversing the order reports true.
        var context = new SelectedKeywordContextImp { DocLogic = LogicEnum.AndWithOrInSameCategory };
        var changes = new List<bool>();

        context.CheckIfContextChanged(changes.Add);
        Assert.Empty(changes); // nothing selected and nothing sent
        context.CheckboxDocKeywords.Add(new KeywordSelectedData("A"));
        context.DrilldownDocKeywords.Add(new KeywordSelectedData("A"));
        context.CheckIfContextChanged(changes.Add);
        context.SaveLastSendData(changes.Add);
        Assert.Equal(new[] { true, false }, changes);

        context.SegLogic = LogicEnum.AndWithOrInSameCategory; // no segment keywords: logic alone is no change
        context.CheckIfContextChanged(changes.Add);
        context.DocLogic = LogicEnum.AndAll;                  // same keywords, other logic: a change
        context.CheckIfContextChanged(changes.Add);
        Assert.Equal(new[] { true, false, true }, changes);

        context.DrilldownDocKeywords.Insert(0, new KeywordSelectedData("B"));
        context.SaveLastSendData(changes.Add);
        context.DrilldownDocKeywords.Reverse();               // same keywords in another order: a change
        context.CheckIfContextChanged(changes.Add);
        Assert.Equal(new[] { true, false, true, false, true }, changes);
    }

    [Theory]
    [InlineData("Élan\\B", "elan\\b", 0)]   // equal but for case and accents
    [InlineData("A\\B", "A", 1)]            // a child after its parent
    [InlineData("A", "A\\B", -1)]           // a parent before its child
    [InlineData("A\\Z", "AB", -1)]          // the first differing segment decides
    public void KeywordPathsCompareSegmentBySegment(string one, string two, int sign)
    {
        // The first differing segment decides. "A" is before "AB" because it is shorter, although
        // an ordinal comparison of the whole strings would put "AB" first, since 'B' is below '\'.
        Assert.Equal(sign, Math.Sign(new KeywordSelectedData(one).CompareTo(new KeywordSelectedData(two))));
    }
}
