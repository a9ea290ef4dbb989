using GALREVAN.Framework.Entities;

namespace GALREVAN.RoyaltyFundsMng.ExtendEntities;
/// <summary>
/// One royalty detail of the main system, copied for a month by the procedure
/// RoyaltyFundDetailByPublishStartDate; Month and Year are set by the repository.
/// </summary>
public class ETLRoyaltyFundDetailsByPublishStartDate : BaseEntity
{
    public Guid Id { get; set; }
    public Guid DetailId { get; set; }
    public Guid ApplicationId { get; set; }
    public int Month { get; set; }
    public int Year { get; set; }
    public Guid AuthorId { get; set; }
    public string AuthorName { get; set; }
    public string AuthorPseudonym { get; set; }
    public string RoleName { get; set; }
    public string ArticleType { get; set; }
    /// <summary>
    /// The DetailId of another detail of the same parent, in its string form, or null.
    /// </summary>
    public string Ref { get; set; }
    public Guid? ArticleId { get; set; }
    public Guid? RoyaltyTypeId { get; set; }
    public Guid? StandardRoyaltyTypeId { get; set; }
    public Guid? DepartmentGroupId { get; set; }
    public Guid? ParentId { get; set; }
    public int? ParentStatus { get; set; }
    public DateTime PublishStartDate { get; set; }
    public float RoyaltyCoefficient { get; set; }
}
