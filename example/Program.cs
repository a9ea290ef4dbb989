// The web application's part: it loads the layer and offers one endpoint per job, keyed by application id.
using GALREVAN.Dictionary.SystemParameters.Business;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;

// The output folder holds appsettings.json and, in wwwroot/, the layer's Excel template.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
// Services are registered from the configuration. ISysParamService is added apart, and the stub
// given reads each parameter at SysParams:{applicationId}:{key}, so the export's settings come
// from appsettings.json.
builder.Services.RegisterRoyaltyFundsExtendMngComponents(builder.Configuration);
builder.Services.AddScoped<ISysParamService, SysParamService>();
var app = builder.Build();

// Through the guid constraint, an id that is not a GUID matches no route and gets 404.
var api = app.MapGroup("/applications/{applicationId:guid}");
// The model is bound from the JSON body; the route returns what SaveAsync returns.
api.MapPost("/details/recompute", (Guid applicationId, ETLRoyaltyFundDetailsRequestModel model, IETLRoyaltyFundDetailsServicecs service)
    => service.SaveAsync(applicationId, model));
// [AsParameters] fills the query model from the query string, e.g.
// ?Month=2&Year=2024&CurrentPage=1&PageSize=20. This route returns one page and the total,
// /details/all the whole filtered list.
api.MapGet("/details", (Guid applicationId, [AsParameters] ETLRoyaltyFundDetailsQueryModel query, IETLRoyaltyFundDetailsServicecs service)
    => service.GetAllAsync(applicationId, query));
api.MapGet("/details/all", (Guid applicationId, [AsParameters] ETLRoyaltyFundDetailsQueryModel query, IETLRoyaltyFundDetailsServicecs service)
    => service.ListAllAsync(applicationId, query));
api.MapGet("/details/by-author", (Guid applicationId, [AsParameters] ETLRoyaltyFundDetailsQueryModel query, IETLRoyaltyFundDetailsServicecs service)
    => service.StaticsGroupByAuthors(applicationId, query));
api.MapPost("/statistics", (Guid applicationId, ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel model, IETLStaticRoyalFundDetailByAuthorsService service)
    => service.SaveAsync(applicationId, model));
api.MapGet("/statistics", (Guid applicationId, [AsParameters] ETLRoyaltyFundDetailsQueryModel query, IETLStaticRoyalFundDetailByAuthorsService service)
    => service.ListAllAsync(applicationId, query));
// The month is padded to two digits: Month 2, Year 2024 gives royalty-2024-02.xlsx.
api.MapGet("/export", async (Guid applicationId, [AsParameters] ETLRoyaltyFundDetailsQueryModel query, IExportRoyaltyFundDetailsGroupByAuthorsService service)
    => Results.File(await service.Export(applicationId, query), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        $"royalty-{query.Year}-{query.Month:00}.xlsx"));

app.Run();
