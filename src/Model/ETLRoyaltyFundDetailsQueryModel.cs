/*
 * Paging request plus filters for royalty fund detail rows; BuildQuery always applies Month and
 * Year and applies each optional identifier, type or status filter only when it has a value.
 */
using GALREVAN.Framework.Common;
using System;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
public class ETLRoyaltyFundDetailsQueryModel : PaginationRequest
{
    public int Month { get; set; }
    public int Year { get; set; }
    public Guid? AuthorId { get; set; }
    public string AuthorName { get; set; }
    public string AuthorPseudonym { get; set; }
    public Guid? ArticleId { get; set; }
    public string ArticleType { get; set; }
    public Guid? RoyaltyTypeId { get; set; }
    public Guid? StandardRoyaltyTypeId { get; set; }
    public Guid? DepartmentGroupId { get; set; }
    
    public Guid? ParentId { get; set; }
    public int? ParentStatus { get; set; }
    public bool? IsGroupByAuthors { get; set; }

}
