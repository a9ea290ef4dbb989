// Stand-in for the maker's dictionary module (GALREVAN.Dictionary), which is not served here: system
// parameters read from configuration, at SysParams:{applicationId}:{key}.
using Microsoft.Extensions.Configuration;
using GALREVAN.Dictionary.Entities;

namespace GALREVAN.Dictionary.Entities
{
    public class SysParam
    {
        public string Value { get; set; }
    }
}

namespace GALREVAN.Dictionary.SystemParameters.Business
{
    public interface ISysParamService
    {
        /// <summary>The parameter, or null when the application has none of that key.</summary>
        Task<SysParam> FindByKeyAsync(Guid applicationId, string key);
    }

    public class SysParamService : ISysParamService
    {
        private readonly IConfiguration _configuration;

        public SysParamService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<SysParam> FindByKeyAsync(Guid applicationId, string key)
        {
            var value = _configuration[$"SysParams:{applicationId}:{key}"];
            return Task.FromResult(value == null ? null : new SysParam { Value = value });
        }
    }
}
