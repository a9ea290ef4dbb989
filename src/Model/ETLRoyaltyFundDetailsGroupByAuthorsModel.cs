/*
 * Per-author summary with name, pseudonym and role, plus StaticsByMonth mapping a string key to a
 * float value.
 */
using System;
using System.Collections.Generic;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
public class ETLRoyaltyFundDetailsGroupByAuthorsModel
{
    public Guid AuthorId { get; set; }
    public string AuthorName { get; set; }

    public string AuthorPseudonym { get; set; }
    public string RoleName { get; set; }

    public IDictionary<string, float> StaticsByMonth { get; set; }

}
