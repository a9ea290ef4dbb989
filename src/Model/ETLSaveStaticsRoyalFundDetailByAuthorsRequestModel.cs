/*
 * Request carrying a month, year, optional author and article type, a confirmation flag and the
 * list of per-author statistic rows to save.
 */
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using System;
using System.Collections.Generic;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
public class ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel
{
    public int Month { get; set; }
    public Guid? AuthorId { get; set; }
    public string ArticleType { get; set; }
    public int Year { get; set; }
    public bool IsConfirmed { get; set; }
    public List<ETLStaticRoyalFundDetailByAuthor> ETLStaticRoyalFundDetailByAuthors { get; set; }
}
