using System.ComponentModel.DataAnnotations.Schema;
using GALREVAN.Framework.Entities;
using Newtonsoft.Json;

namespace GALREVAN.RoyaltyFundsMng.ExtendEntities;
/// <summary>
/// One author's figures for a month: the daily coefficients and the money columns of the export.
/// </summary>
public class ETLStaticRoyalFundDetailByAuthor : BaseEntity
{
    public Guid Id { get; set; }
    public Guid ApplicationId { get; set; }
    public Guid AuthorId { get; set; }
    public string AuthorName { get; set; }
    public string AuthorPseudonym { get; set; }
    public string RoleName { get; set; }
    public string ArticleType { get; set; }
    public int Month { get; set; }
    public int Year { get; set; }
    public string Description { get; set; }
    public double? Deductible { get; set; }
    public double? RemainingCoefficient { get; set; }
    public double? TotalMoney { get; set; }
    public double? Audio { get; set; }
    public double? PageManager { get; set; }
    public double? Exploit { get; set; }
    public double? SupportiveWords { get; set; }
    public double? ExceedanceBonus { get; set; }
    public double? MonthlyQualityReward { get; set; }
    public double? TotalAmount { get; set; }

    /// <summary>
    /// One coefficient total per day of the month, index 0 being day 1.
    /// </summary>
    [NotMapped]
    public List<float> StaticsByMonth { get; set; }

    /// <summary>
    /// The stored form of StaticsByMonth: the same list as JSON, so setting either is seen through the other.
    /// </summary>
    public string StaticsByMonthJson
    {
        get => StaticsByMonth == null ? null : JsonConvert.SerializeObject(StaticsByMonth);
        set => StaticsByMonth = value == null ? null : JsonConvert.DeserializeObject<List<float>>(value);
    }
}
