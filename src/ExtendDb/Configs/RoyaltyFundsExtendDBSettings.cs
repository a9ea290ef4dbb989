namespace GALREVAN.RoyaltyFundsMng.ExtendDb.Configs;
/// <summary>
/// Bound from the configuration section "RoyaltyFundsExtendDBSettings".
/// </summary>
public class RoyaltyFundsExtendDBSettings
{
    public string ConnectionString { get; set; }
}
