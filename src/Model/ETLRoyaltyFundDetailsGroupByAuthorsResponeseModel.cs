/*
 * Extends ETLStaticRoyalFundDetailByAuthor with the same author fields as the group-by-authors
 * model, but holds StaticsByMonth as an ordered float list instead of a keyed dictionary.
 */
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using System;
using System.Collections.Generic;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
public class ETLRoyaltyFundDetailsGroupByAuthorsResponeseModel : ETLStaticRoyalFundDetailByAuthor
{
    public Guid AuthorId { get; set; }
    public string AuthorName { get; set; }

    public string AuthorPseudonym { get; set; }
    public string RoleName { get; set; }

    public List<float> StaticsByMonth { get; set; }

}
