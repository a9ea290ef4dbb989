/*
 * These tests run the export end to end: each builds a Layer host whose application has
 * luong-co-so = 2000000 and phan-tram-luong-co-so = 0.1, inserts details, recomputes February 2024
 * and reads the returned workbook back with ClosedXML. The first checks the sheet's layout, with
 * 43 columns: A, name in B, pseudonym in C, the days in D to AF, then the money columns. The
 * second checks how a saved per-author row meets the fresh daily coefficients. The third checks
 * failure without a setting and concurrent exports.
 */
using ClosedXML.Excel;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using Microsoft.AspNetCore.Hosting;
using Xunit;

namespace Tests;

public class ExportRoyaltyFundDetailsGroupByAuthorsTests
{
    /// <summary>
    /// Author ids are shared by the class's tests; each Layer has a new application id, so one
    /// test's rows are not seen by another.
    /// </summary>
    private static readonly Guid An = Guid.NewGuid(), Binh = Guid.NewGuid();

    /// <summary>
    /// Feb 2024 has 29 days: An gets 1.5 on day 1 and 2 on day 29, Binh gets 4 on day 10.
    /// withoutSetting names one setting left out of the application's configuration.
    /// </summary>
    private static async Task<Layer> FebruaryWithTwoAuthors(string withoutSetting = null)
    {
        var layer = new Layer(withoutSetting);
        await layer.AddDetail(An, "2024-02-01", 1.5f);
        await layer.AddDetail(An, "2024-02-29", 2);
        await layer.AddDetail(Binh, "2024-02-10", 4);
        await layer.Get<IETLRoyaltyFundDetailsServicecs>().SaveAsync(layer.App, new ETLRoyaltyFundDetailsRequestModel { Month = 2, Year = 2024 });
        return layer;
    }

    private static async Task<IXLWorksheet> Export(Layer layer, int month = 2)
    {
        var stream = await layer.Get<IExportRoyaltyFundDetailsGroupByAuthorsService>().Export(layer.App, new ETLRoyaltyFundDetailsQueryModel { Month = month, Year = 2024 });
        return new XLWorkbook(stream).Worksheet(1);
    }

    /// <summary>
    /// Row order is not asserted, so rows are found by the name in column B; Single fails if that
    /// name is on no row or on several.
    /// </summary>
    private static int RowOf(IXLWorksheet sheet, Guid author) => sheet.Column("B").CellsUsed().Single(c => c.GetString() == $"Name {author}").Address.RowNumber;

    [Fact]
    public async Task Export_WritesTitleDayHeadersAuthorRowsAndSums_OrTheHeadersAloneForAMonthWithoutRows()
    {
        using var layer = await FebruaryWithTwoAuthors();
        var sheet = await Export(layer);

        // The title is merged over A1:AQ1, all 43 columns.
        Assert.Equal("NHUẬN BÚT BÁO IN THÁNG 2 NĂM 2024", sheet.Cell("A1").GetString());
        Assert.Equal("A1:AQ1", sheet.Cell("A1").MergedRange().RangeAddress.ToString());
        // Day headers read day/month; day 1 is column 4 (D) and day 29 is column 32 (AF), so the
        // deductible header follows at 33 (AG).
        Assert.Equal("1/2", sheet.Cell(2, 4).GetString());
        Assert.Equal("29/2", sheet.Cell(2, 32).GetString());
        Assert.Equal("Trừ định mức", sheet.Cell(2, 33).GetString());
        var an = RowOf(sheet, An);
        Assert.Equal($"Pen {An}", sheet.Cell(an, 3).GetString());
        // Column 4 holds An's day 1. Cells carry the thin border of the row style, and column 35
        // carries the currency format.
        Assert.Equal(1.5, sheet.Cell(an, 4).GetDouble());
        Assert.Equal(XLBorderStyleValues.Thin, sheet.Cell(an, 4).Style.Border.LeftBorder);
        Assert.Equal("#,##0 [$đ]", sheet.Cell(an, 35).Style.NumberFormat.Format);
        Assert.Equal(2, sheet.Cell(an, 32).GetDouble());
        Assert.Equal(4, sheet.Cell(RowOf(sheet, Binh), 13).GetDouble());
        // Two author rows fill rows 3 and 4, so the total row is 5. Columns D to AP sum rows 3 to
        // 4, and AQ, the description, gets no formula.
        Assert.Equal("Tổng cộng", sheet.Cell("A5").GetString());
        Assert.Equal("SUM(D3:D4)", sheet.Cell("D5").FormulaA1);
        Assert.Equal("SUM(AP3:AP4)", sheet.Cell("AP5").FormulaA1);
        Assert.False(sheet.Cell("AQ5").HasFormula);

        // March has no recomputed rows, so no day columns are written. The deductible header lands
        // in D, and the total row directly follows the header.
        var empty = await Export(layer, month: 3);
        Assert.Equal("Trừ định mức", empty.Cell("D2").GetString());
        Assert.Equal("Tổng cộng", empty.Cell("A3").GetString());
    }

    [Fact]
    public async Task Export_AStoredRowTakesTheFreshDaysAndKeepsItsFigures_AnAuthorWithoutOneIsAdded()
    {
        using var layer = await FebruaryWithTwoAuthors();
        // A saved row for An with stale days [9, 9] and its own figures, to see which parts the
        // export keeps.
        var stored = new ETLStaticRoyalFundDetailByAuthor
        {
            AuthorId = An, AuthorName = $"Name {An}", Month = 2, Year = 2024, StaticsByMonth = [9, 9], Description = "series",
            Deductible = 1, RemainingCoefficient = 0, TotalMoney = 0, Audio = null, PageManager = 200, Exploit = 300,
            SupportiveWords = 400, ExceedanceBonus = 500, MonthlyQualityReward = 600, TotalAmount = 0
        };
        await layer.Get<IETLStaticRoyalFundDetailByAuthorsService>().SaveAsync(layer.App, new ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel
        {
            Month = 2, Year = 2024, ETLStaticRoyalFundDetailByAuthors = [stored]
        });

        var sheet = await Export(layer);

        var an = RowOf(sheet, An);
        // The fresh days replace the saved list: day 1 = 1.5, day 2 = 0, day 29 = 2.
        Assert.Equal([1.5, 0, 2], new[] { 4, 5, 32 }.Select(c => sheet.Cell(an, c).GetDouble()));
        // Coefficient 3.5 × 2000000 × 0.1. The f-suffixed 0.1 widens to 0.10000000149…, giving
        // about 700000.0104, hence the tolerance.
        var payment = 3.5 * 2000000 * 0.1f;
        Assert.Equal(payment, sheet.Cell(an, 35).GetDouble(), 0.001);
        // Deductible 1 is kept, and column 34 shows the fresh sum 3.5 instead of the saved 0.
        // Audio null becomes 0, and 200 to 600 are kept.
        Assert.Equal([1, 3.5, 0, 200, 300, 400, 500, 600], new[] { 33, 34, 36, 37, 38, 39, 40, 41 }.Select(c => sheet.Cell(an, c).GetDouble()));
        // Column 42 is column 35 plus columns 36 to 41: 0 + 200 + 300 + 400 + 500 + 600 = 2000.
        Assert.Equal(payment + 2000, sheet.Cell(an, 42).GetDouble(), 0.001);
        Assert.Equal("series", sheet.Cell(an, 43).GetString());
        // Binh has no saved row, yet gets a row: day 10 sits in column 13 (4 + 9), and column 35
        // shows 0.
        var binh = RowOf(sheet, Binh);
        Assert.Equal(4, sheet.Cell(binh, 13).GetDouble());
        Assert.Equal(0, sheet.Cell(binh, 35).GetDouble());
    }

    [Fact]
    public async Task Export_FailsWithoutASetting_RunsSeveralAtOnce_AndLeavesNoWorkingCopy()
    {
        using var withoutSalary = await FebruaryWithTwoAuthors(withoutSetting: "luong-co-so");
        var folder = Path.Combine(withoutSalary.Get<IWebHostEnvironment>().WebRootPath, "ExcelTemplate");
        // ThrowsAsync<Exception> passes only for exactly Exception, not a subtype.
        await Assert.ThrowsAsync<Exception>(() => Export(withoutSalary));
        // ExcelTemplate still holds one file after the failure.
        Assert.Single(Directory.GetFiles(folder));

        using var layer = await FebruaryWithTwoAuthors();
        // Four services from separate scopes export at once; each sheet must show both authors,
        // and the folder must again hold one file.
        var services = Enumerable.Range(0, 4).Select(_ => layer.Get<IExportRoyaltyFundDetailsGroupByAuthorsService>()).ToList();
        var streams = await Task.WhenAll(services.Select(service => Task.Run(() =>
            service.Export(layer.App, new ETLRoyaltyFundDetailsQueryModel { Month = 2, Year = 2024 }))));
        Assert.All(streams, stream => Assert.Equal(2, new XLWorkbook(stream).Worksheet(1).Column("B").CellsUsed().Count(c => c.GetString().StartsWith("Name "))));
        Assert.Single(Directory.GetFiles(folder));
    }
}
