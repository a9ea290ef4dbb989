/*
 * Month and year telling SaveAsync which period to recompute; together they must form a valid
 * date.
 */
namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
public class ETLRoyaltyFundDetailsRequestModel
{
    public int Month { get; set; }
    public int Year { get; set; }
}
