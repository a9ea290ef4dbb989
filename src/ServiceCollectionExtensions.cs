/*
 * Registers the extended royalty funds module in dependency injection: settings bound from
 * configuration, a pooled SQL Server DbContext, and scoped services and repositories.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Implement;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendDb;
using GALREVAN.RoyaltyFundsMng.ExtendDb.Configs;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Excel;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection RegisterRoyaltyFundsExtendMngComponents(
        this IServiceCollection services, IConfiguration configuration)
    {
        // If the section is absent, Get returns null and the singleton registration below throws
        // on the null instance, so startup fails early.
        var dbSettings = configuration.GetSection("RoyaltyFundsExtendDBSettings").Get<RoyaltyFundsExtendDBSettings>();
        services.AddSingleton(dbSettings);
        // The pool keeps up to 1024 context instances for reuse. The options lambda reads
        // ConnectionString from the bound settings.
        services.AddDbContextPool<RoyaltyFundsMngExtendDbContext>(x => x.UseSqlServer(dbSettings.ConnectionString), 1024);
        // The scoped lifetime gives each request its own service and repository instances, each
        // using a context leased from the pool.
        services.AddScoped<IETLRoyaltyFundDetailsServicecs, ETLRoyaltyFundDetailsServicecs>();
        services.AddScoped<IETLRoyaltyFundDetailsRepository, ETLRoyaltyFundDetailsRepository>();
        services.AddScoped<IETLStaticRoyalFundDetailByAuthorsService, ETLStaticRoyalFundDetailByAuthorsService>();
        services.AddScoped<IETLStaticRoyalFundDetailByAuthorsRepository, ETLStaticRoyalFundDetailByAuthorsRepository>();
        services.AddScoped<IExportRoyaltyFundDetailsGroupByAuthorsService, ExportRoyaltyFundDetailsGroupByAuthorsService>();
        return services;
    }
}
