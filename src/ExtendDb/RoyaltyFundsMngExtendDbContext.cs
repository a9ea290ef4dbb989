using Microsoft.EntityFrameworkCore;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendDb;
/// <summary>
/// The extension database: the monthly copies of royalty details and the per-author statistics.
/// Its tables and the procedure RoyaltyFundDetailByPublishStartDate are in Schema.sql.
/// </summary>
public class RoyaltyFundsMngExtendDbContext : DbContext
{
    public RoyaltyFundsMngExtendDbContext(DbContextOptions<RoyaltyFundsMngExtendDbContext> options) : base(options)
    {
    }

    public DbSet<ETLRoyaltyFundDetailsByPublishStartDate> ETLRoyaltyFundDetails { get; set; }
    public DbSet<ETLStaticRoyalFundDetailByAuthor> ETLStaticRoyalFundDetailByAuthors { get; set; }
}
