/*
 * These tests drive the details service through the Layer host. Details are inserted with
 * Layer.AddDetail, SaveAsync recomputes a month's copy, and ListAllAsync, GetAllAsync and
 * StaticsGroupByAuthors are read back through fresh scopes. The tests cover registration, the
 * bounds and the replacement of a recompute, month validation, each list filter, paging with
 * sorting, and the daily totals per author.
 */
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using Xunit;

namespace Tests;

public class RoyaltyFundDetailsTests
{
    /// <summary>
    /// Every call takes its own scope, so reads after it go back to the database.
    /// </summary>
    private static Task Recompute(Layer layer, int month, int year)
        => layer.Get<IETLRoyaltyFundDetailsServicecs>().SaveAsync(layer.App, new ETLRoyaltyFundDetailsRequestModel { Month = month, Year = year });

    /// <summary>
    /// Lists February 2024; set adds one filter to the query.
    /// </summary>
    private static Task<List<ETLRoyaltyFundDetailsByPublishStartDate>> ListFebruary(Layer layer, Action<ETLRoyaltyFundDetailsQueryModel> set = null)
    {
        var query = new ETLRoyaltyFundDetailsQueryModel { Month = 2, Year = 2024 };
        set?.Invoke(query);
        return layer.Get<IETLRoyaltyFundDetailsServicecs>().ListAllAsync(layer.App, query);
    }

    /// <summary>
    /// Passes only if dependency injection can build all three services and what they depend on.
    /// </summary>
    [Fact]
    public void Register_BuildsEveryService()
    {
        using var layer = new Layer();
        Assert.NotNull(layer.Get<IETLRoyaltyFundDetailsServicecs>());
        Assert.NotNull(layer.Get<IETLStaticRoyalFundDetailByAuthorsService>());
        Assert.NotNull(layer.Get<IExportRoyaltyFundDetailsGroupByAuthorsService>());
    }

    [Fact]
    public async Task Recompute_TakesOnlyTheMonth_AndReplacesTheMonthOnASecondRun()
    {
        using var layer = new Layer();
        var author = Guid.NewGuid();
        // February's first and last seconds must be copied. The two inserts just outside the
        // month, at Jan 31 23:59:59 and Mar 1 00:00:00, must not be.
        var first = await layer.AddDetail(author, "2024-02-01 00:00:00", 1);
        var last = await layer.AddDetail(author, "2024-02-29 23:59:59", 1);
        await layer.AddDetail(author, "2024-01-31 23:59:59", 1);
        await layer.AddDetail(author, "2024-03-01 00:00:00", 1);

        await Recompute(layer, 2, 2024);
        Assert.Equal(new[] { first.DetailId, last.DetailId }.Order(), (await ListFebruary(layer)).Select(x => x.DetailId).Order());

        // After a second run the list has three ids, not five, so the month is replaced rather
        // than appended to.
        var added = await layer.AddDetail(author, "2024-02-15 12:00:00", 1);
        await Recompute(layer, 2, 2024);
        Assert.Equal(new[] { first.DetailId, last.DetailId, added.DetailId }.Order(), (await ListFebruary(layer)).Select(x => x.DetailId).Order());
    }

    [Fact]
    public async Task Recompute_InvalidMonth_ThrowsBeforeTheProcedureRuns()
    {
        using var layer = new Layer();
        // Only the exact exception type is checked; month 13 is one past the valid range.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => Recompute(layer, 13, 2024));
    }

    [Fact]
    public async Task ListAll_EachFilterNarrows_AndAnEmptyArticleTypeDoesNot()
    {
        using var layer = new Layer();
        // The wanted detail has every filtered field set. The other gets different random ids,
        // ParentStatus 2 and the default ArticleType "news".
        var wanted = await layer.AddDetail(Guid.NewGuid(), "2024-02-03", 1, x =>
        {
            x.ArticleId = Guid.NewGuid(); x.RoyaltyTypeId = Guid.NewGuid(); x.StandardRoyaltyTypeId = Guid.NewGuid();
            x.DepartmentGroupId = Guid.NewGuid(); x.ParentId = Guid.NewGuid(); x.ParentStatus = 1; x.ArticleType = "photo";
        });
        await layer.AddDetail(Guid.NewGuid(), "2024-02-03", 1, x =>
        {
            x.ArticleId = Guid.NewGuid(); x.RoyaltyTypeId = Guid.NewGuid(); x.StandardRoyaltyTypeId = Guid.NewGuid();
            x.DepartmentGroupId = Guid.NewGuid(); x.ParentId = Guid.NewGuid(); x.ParentStatus = 2;
        });
        await Recompute(layer, 2, 2024);

        var filters = new Action<ETLRoyaltyFundDetailsQueryModel>[]
        {
            q => q.AuthorId = wanted.AuthorId, q => q.ArticleId = wanted.ArticleId, q => q.RoyaltyTypeId = wanted.RoyaltyTypeId,
            q => q.ArticleType = "photo", q => q.StandardRoyaltyTypeId = wanted.StandardRoyaltyTypeId,
            q => q.DepartmentGroupId = wanted.DepartmentGroupId, q => q.ParentId = wanted.ParentId, q => q.ParentStatus = 1
        };
        foreach (var filter in filters)
        {
            // Each filter alone must leave only the wanted detail.
            Assert.Equal(wanted.DetailId, Assert.Single(await ListFebruary(layer, filter)).DetailId);
        }
        // An empty ArticleType returns both details, so it acts as no filter.
        Assert.Equal(2, (await ListFebruary(layer, q => q.ArticleType = "")).Count);
    }

    [Fact]
    public async Task GetAll_ReturnsTheSortedPageAndTheTotal()
    {
        using var layer = new Layer();
        var author = Guid.NewGuid();
        var middle = await layer.AddDetail(author, "2024-02-05", 1);
        var latest = await layer.AddDetail(author, "2024-02-20", 1);
        await layer.AddDetail(author, "2024-02-01", 1);
        await Recompute(layer, 2, 2024);
        var service = layer.Get<IETLRoyaltyFundDetailsServicecs>();

        // Ascending dates are Feb 1, Feb 5, Feb 20. Page 2 of size 2 skips two and holds only Feb
        // 20, while TotalCount still counts all 3.
        var page = await service.GetAllAsync(layer.App, new ETLRoyaltyFundDetailsQueryModel { Month = 2, Year = 2024, CurrentPage = 2, PageSize = 2, Sort = "PublishStartDate" });
        Assert.Equal(3, page.TotalCount);
        Assert.Equal(latest.DetailId, Assert.Single(page.Items).DetailId);

        // Sorting descending puts Feb 20 and Feb 5 on page 1.
        page = await service.GetAllAsync(layer.App, new ETLRoyaltyFundDetailsQueryModel { Month = 2, Year = 2024, CurrentPage = 1, PageSize = 2, Sort = "PublishStartDate desc" });
        Assert.Equal(new[] { latest.DetailId, middle.DetailId }, page.Items.Select(x => x.DetailId));
    }

    [Fact]
    public async Task StaticsGroupByAuthors_GivesEachDay_AddsOneDaysDetails_AndLeavesOutAReferencedDetail()
    {
        using var layer = new Layer();
        Guid author = Guid.NewGuid(), other = Guid.NewGuid(), parent = Guid.NewGuid();
        // Two details on day 3 add up to 3.5, at index 2 of the daily list.
        await layer.AddDetail(author, "2024-02-03 08:00", 1.5f);
        await layer.AddDetail(author, "2024-02-03 17:00", 2);
        // Under one parent, the detail whose Ref holds the chapter's DetailId is counted and the
        // chapter (7) is not, so the author's total is 3.
        var chapter = await layer.AddDetail(other, "2024-02-10", 7, x => x.ParentId = parent);
        await layer.AddDetail(other, "2024-02-29", 3, x => { x.ParentId = parent; x.Ref = chapter.DetailId.ToString(); });
        await Recompute(layer, 2, 2024);

        var totals = await layer.Get<IETLRoyaltyFundDetailsServicecs>().StaticsGroupByAuthors(layer.App, new ETLRoyaltyFundDetailsQueryModel { Month = 2, Year = 2024 });

        var byAuthor = totals.ToDictionary(x => x.AuthorId, x => x.StaticsByMonth);
        // Every author's list has 29 entries, one per day of February 2024.
        Assert.All(byAuthor.Values, days => Assert.Equal(29, days.Count));
        Assert.Equal(3.5f, byAuthor[author][2]);
        // The whole sum equals that one day's value, so no other day holds anything.
        Assert.Equal(3.5f, byAuthor[author].Sum());
        Assert.Equal(3f, byAuthor[other][28]);
        Assert.Equal(3f, byAuthor[other].Sum());
    }
}
