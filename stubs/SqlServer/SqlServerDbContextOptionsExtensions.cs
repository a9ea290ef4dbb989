// Stand-in for Microsoft.EntityFrameworkCore.SqlServer: no SQL Server runs here, so UseSqlServer hands
// the context on to MariaDB through Pomelo (MySqlConnector), whose connection string it takes.
namespace Microsoft.EntityFrameworkCore;

public static class SqlServerDbContextOptionsExtensions
{
    public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
        => optionsBuilder.UseMySql(connectionString, new MariaDbServerVersion(new Version(10, 11)));
}
