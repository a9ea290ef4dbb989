// Stand-in for the maker's framework (GALREVAN.Framework), which is not served here: the members the
// layer calls, written from its callers.
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace GALREVAN.Framework.Common
{
    public class PaginationRequest
    {
        /// <summary>1-based.</summary>
        public int? CurrentPage { get; set; }
        public int? PageSize { get; set; }
        /// <summary>A property name, optionally followed by " desc".</summary>
        public string Sort { get; set; }
    }

    public class Pagination<T>
    {
        public List<T> Items { get; set; }
        /// <summary>All matches, not only the page's.</summary>
        public int TotalCount { get; set; }
    }
}

namespace GALREVAN.Framework.Common.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>A deep copy, through JSON.</summary>
        public static T Clone<T>(this T source) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
    }
}

namespace GALREVAN.Framework.DB.Extensions
{
    using GALREVAN.Framework.Common;

    public static class QueryableExtensions
    {
        public static async Task<Pagination<T>> GetPagedAsync<T>(this IQueryable<T> query, int currentPage, int pageSize, string sort)
        {
            if (!string.IsNullOrWhiteSpace(sort))
            {
                var parts = sort.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                query = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase)
                    ? query.OrderByDescending(x => EF.Property<object>(x, parts[0]))
                    : query.OrderBy(x => EF.Property<object>(x, parts[0]));
            }
            return new Pagination<T>
            {
                TotalCount = await query.CountAsync(),
                Items = await query.Skip((currentPage - 1) * pageSize).Take(pageSize).ToListAsync()
            };
        }
    }
}

namespace GALREVAN.Framework.Constants
{
    public static class Constants
    {
        public static class UserConstants
        {
            public static readonly Guid InternalSystemUserId = new("00000000-0000-0000-0000-000000000001");
        }
    }
}

namespace GALREVAN.Framework.Entities
{
    public abstract class BaseEntity
    {
        public Guid CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }

        public void CreateTracking(Guid userId)
        {
            CreatedBy = userId;
            CreatedDate = DateTime.Now;
        }
    }
}
