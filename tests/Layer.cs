using System.Globalization;
using Dapper;
using GALREVAN.Dictionary.SystemParameters.Business;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;

namespace Tests;

/// <summary>
/// The layer as the example joins it, for one new application id, on the database of the example's
/// appsettings.json; each Get takes a new scope, so a read after a save is a real reload.
/// </summary>
public sealed class Layer : IDisposable
{
    public readonly Guid App = Guid.NewGuid();
    private readonly WebApplication _host;
    private readonly List<IServiceScope> _scopes = [];

    /// <summary>The application has both settings of the export, but the one named.</summary>
    public Layer(string withoutSetting = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        var settings = new Dictionary<string, string> { ["luong-co-so"] = "2000000", ["phan-tram-luong-co-so"] = "0.1" };
        settings.Remove(withoutSetting ?? "");
        foreach (var (key, value) in settings)
        {
            builder.Configuration[$"SysParams:{App}:{key}"] = value;
        }
        builder.Services.RegisterRoyaltyFundsExtendMngComponents(builder.Configuration);
        builder.Services.AddScoped<ISysParamService, SysParamService>();
        _host = builder.Build();
    }

    public T Get<T>()
    {
        _scopes.Add(_host.Services.CreateScope());
        return _scopes[^1].ServiceProvider.GetRequiredService<T>();
    }

    /// <summary>Puts a detail into the main system's table, which the recompute reads.</summary>
    public async Task<ETLRoyaltyFundDetailsByPublishStartDate> AddDetail(Guid authorId, string published, float coefficient,
        Action<ETLRoyaltyFundDetailsByPublishStartDate> set = null)
    {
        var row = new ETLRoyaltyFundDetailsByPublishStartDate
        {
            DetailId = Guid.NewGuid(), ApplicationId = App, AuthorId = authorId, AuthorName = $"Name {authorId}",
            AuthorPseudonym = $"Pen {authorId}", RoleName = "Reporter", ArticleType = "news",
            PublishStartDate = DateTime.Parse(published, CultureInfo.InvariantCulture), RoyaltyCoefficient = coefficient
        };
        set?.Invoke(row);
        await using var connection = new MySqlConnection(_host.Configuration["RoyaltyFundsExtendDBSettings:ConnectionString"]);
        await connection.ExecuteAsync(
            @"INSERT INTO RoyaltyFundDetails (Id, ApplicationId, AuthorId, AuthorName, AuthorPseudonym, RoleName, ArticleType, Ref,
                ArticleId, RoyaltyTypeId, StandardRoyaltyTypeId, DepartmentGroupId, ParentId, ParentStatus, PublishStartDate, RoyaltyCoefficient)
              VALUES (@DetailId, @ApplicationId, @AuthorId, @AuthorName, @AuthorPseudonym, @RoleName, @ArticleType, @Ref,
                @ArticleId, @RoyaltyTypeId, @StandardRoyaltyTypeId, @DepartmentGroupId, @ParentId, @ParentStatus, @PublishStartDate, @RoyaltyCoefficient)",
            row);
        return row;
    }

    public void Dispose()
    {
        _scopes.ForEach(scope => scope.Dispose());
        ((IDisposable)_host).Dispose();
    }
}
