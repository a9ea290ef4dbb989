/*
 * These tests cover the per-author statistics service. SaveAsync stamps rows with the application,
 * month, year and article type, and it replaces the month's rows of that article type, or only one
 * author's rows when an author id is given. ListAllAsync reloads the rows, their daily list
 * included, and narrows them by author id, name, pseudonym or article type.
 */
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using Xunit;

namespace Tests;

public class StaticRoyalFundDetailByAuthorsTests
{
    /// <summary>
    /// Each call gives a new author id and the daily list [firstDay, 0, 2.5]; firstDay lets a test
    /// tell a replacement from the row it replaced.
    /// </summary>
    private static ETLStaticRoyalFundDetailByAuthor Row(string name, float firstDay = 1) => new()
    {
        AuthorId = Guid.NewGuid(), AuthorName = name, AuthorPseudonym = "Pen " + name, Month = 2, Year = 2024,
        StaticsByMonth = [firstDay, 0, 2.5f]
    };

    /// <summary>
    /// The request's month, year, article type and optional author id decide what the save stamps
    /// and replaces.
    /// </summary>
    private static Task<List<ETLStaticRoyalFundDetailByAuthor>> Save(Layer layer, string articleType, Guid? authorId, params ETLStaticRoyalFundDetailByAuthor[] rows)
        => layer.Get<IETLStaticRoyalFundDetailByAuthorsService>().SaveAsync(layer.App, new ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel
        {
            Month = 2, Year = 2024, ArticleType = articleType, AuthorId = authorId, ETLStaticRoyalFundDetailByAuthors = rows.ToList()
        });

    private static Task<List<ETLStaticRoyalFundDetailByAuthor>> List(Layer layer, Action<ETLRoyaltyFundDetailsQueryModel> set = null)
    {
        var query = new ETLRoyaltyFundDetailsQueryModel { Month = 2, Year = 2024 };
        set?.Invoke(query);
        return layer.Get<IETLStaticRoyalFundDetailByAuthorsService>().ListAllAsync(layer.App, query);
    }

    [Fact]
    public async Task Save_StampsTheRowsWithTheApplicationMonthYearAndArticleType_SoTheyListBack()
    {
        using var layer = new Layer();
        var row = Row("An");
        (row.Month, row.Year) = (0, 0);
        var saved = Assert.Single(await Save(layer, "news", null, row));
        Assert.Equal((layer.App, 2, 2024, "news"), (saved.ApplicationId, saved.Month, saved.Year, saved.ArticleType));
        Assert.Equal(row.AuthorId, Assert.Single(await List(layer)).AuthorId);
    }

    [Fact]
    public async Task List_ReloadsASavedRowWithItsDailyListJsonBonusAndNote()
    {
        using var layer = new Layer();
        var row = Row("An");
        row.ExceedanceBonus = 50000;
        row.Description = "series";
        await Save(layer, "news", null, row);

        var loaded = Assert.Single(await List(layer));
        // The list comes back through StaticsByMonthJson. Newtonsoft writes whole floats with
        // ".0", hence "[1.0,0.0,2.5]".
        Assert.Equal([1f, 0f, 2.5f], loaded.StaticsByMonth);
        Assert.Equal("[1.0,0.0,2.5]", loaded.StaticsByMonthJson);
        Assert.Equal(50000, loaded.ExceedanceBonus);
        Assert.Equal("series", loaded.Description);
    }

    [Fact]
    public async Task Save_ReplacesTheMonthsRowsOfItsArticleType_OnlyTheAuthorsWhenGiven()
    {
        using var layer = new Layer();
        // An and Binh are saved as news and Chi as photo.
        var (an, binh, photo) = (Row("An"), Row("Binh"), Row("Chi"));
        await Save(layer, "news", null, an, binh);
        await Save(layer, "photo", null, photo);

        var anAgain = Row("An", 9);
        anAgain.AuthorId = an.AuthorId;
        // Passing An's id replaces only An's news row: news then holds An's 9 and Binh's untouched
        // 1.
        await Save(layer, "news", an.AuthorId, anAgain);
        var news = await List(layer, q => q.ArticleType = "news");
        Assert.Equal(new[] { 9f, 1f }.Order(), news.Select(x => x.StaticsByMonth[0]).Order());

        // Without an author id, every news row is replaced by Dung's, while Chi's photo row stays.
        await Save(layer, "news", null, Row("Dung"));
        Assert.Equal(new[] { "Chi", "Dung" }, (await List(layer)).Select(x => x.AuthorName).Order());
    }

    [Fact]
    public async Task List_EachFilterNarrows_AndEmptyStringsDoNot()
    {
        using var layer = new Layer();
        var an = Row("An");
        await Save(layer, "news", null, an);
        await Save(layer, "photo", null, Row("Binh"));

        var filters = new Action<ETLRoyaltyFundDetailsQueryModel>[]
        {
            q => q.AuthorId = an.AuthorId, q => q.AuthorName = "An", q => q.AuthorPseudonym = "Pen An", q => q.ArticleType = "news"
        };
        foreach (var filter in filters)
        {
            Assert.Equal(an.AuthorId, Assert.Single(await List(layer, filter)).AuthorId);
        }
        // Empty name, pseudonym and article type return both rows, so they act as no filter.
        Assert.Equal(2, (await List(layer, q => { q.AuthorName = ""; q.AuthorPseudonym = ""; q.ArticleType = ""; })).Count);
    }
}
