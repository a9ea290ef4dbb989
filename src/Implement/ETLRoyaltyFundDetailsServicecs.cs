/*
 * Turns flat royalty fund detail rows for one application into per-author, per-day totals for a
 * single month. StaticsGroupByAuthors loads the rows through ListAllAsync. Within each ParentId
 * group it drops any row whose DetailId another row of the group points to through Ref. It then
 * sums RoyaltyCoefficient per author and per day. ConvertToStaticRoyalFundDetailByAuthors spreads
 * each author's sums over every day of the query's month. Paging, listing and saving go straight
 * to the repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.Framework.Common;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Implement
{
    public class ETLRoyaltyFundDetailsServicecs : IETLRoyaltyFundDetailsServicecs
    {
        private readonly IETLRoyaltyFundDetailsRepository _eTLRoyaltyFundDetailsRepository;

        public ETLRoyaltyFundDetailsServicecs(IETLRoyaltyFundDetailsRepository eTLRoyaltyFundDetailsRepository)
        {
            _eTLRoyaltyFundDetailsRepository = eTLRoyaltyFundDetailsRepository;
        }

        public async Task<Pagination<ETLRoyaltyFundDetailsByPublishStartDate>> GetAllAsync(System.Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            return await _eTLRoyaltyFundDetailsRepository.GetAllAsync(applicationId, queryModel);
        }

        public async Task<List<ETLRoyaltyFundDetailsByPublishStartDate>> ListAllAsync(System.Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            return await _eTLRoyaltyFundDetailsRepository.ListAllAsync(applicationId, queryModel);
        }

        public async Task SaveAsync(System.Guid applicationId, ETLRoyaltyFundDetailsRequestModel model)
        {
            await _eTLRoyaltyFundDetailsRepository.SaveAsync(applicationId, model);
        }

        /// <summary>
        /// One result per author with at least one counted row, in the order authors are first met.
        /// Name, pseudonym and role come from that author's first counted row.
        /// </summary>
        public async Task<List<ETLStaticRoyalFundDetailByAuthor>> StaticsGroupByAuthors(System.Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            var authorStatic = new List<ETLRoyaltyFundDetailsGroupByAuthorsModel>();
            var etlRoyaltyFundDetailsByPublishStartDates = await ListAllAsync(applicationId, queryModel);
            // Yields each distinct ParentId once, so every row is looked at in exactly one group.
            foreach (var item in etlRoyaltyFundDetailsByPublishStartDates.GroupBy(x => x.ParentId).Select(group => group.Select(item => item.ParentId).FirstOrDefault()).ToList())
            {
                var rootParent = etlRoyaltyFundDetailsByPublishStartDates.Where(x => x.ParentId == item).ToList();
                // Ref text is parsed into a Guid, and a Ref that is not a Guid makes Guid.Parse
                // throw and the whole call fail.
                var IdRefs = rootParent.Where(x => x.Ref != null).Select(x => System.Guid.Parse(x.Ref.ToString())).ToList();
                // Only references inside the same group exclude a row. For example, with rows A, B
                // and C where C.Ref holds A's DetailId, A is skipped while B and C are counted.
                var filterChildChapter = rootParent.Where(x => IdRefs.Contains(x.DetailId)).ToList();
                foreach (var child in rootParent.Except(filterChildChapter).ToList())
                {
                    // Keys are days, not months, and must match the yyyy-MM-dd text rebuilt in
                    // ConvertToStaticRoyalFundDetailByAuthors.
                    var date = child.PublishStartDate.ToString("yyyy-MM-dd");
                    var authorStaticData = authorStatic.FirstOrDefault(x => x.AuthorId == child.AuthorId);
                    if(authorStaticData != null)
                    {
                        if (authorStaticData.StaticsByMonth.ContainsKey(date))
                        {
                            // Counted rows for the same author on the same day add up, so 0.5 and
                            // 1.5 give 2.
                            authorStaticData.StaticsByMonth[date] += child.RoyaltyCoefficient;
                        }
                        else
                        {
                            authorStaticData.StaticsByMonth.Add(date, child.RoyaltyCoefficient);
                        }
                    }
                    else
                    {
                        var dataToStatics = new ETLRoyaltyFundDetailsGroupByAuthorsModel()
                        {
                            AuthorId = child.AuthorId,
                            AuthorName = child.AuthorName,
                            AuthorPseudonym = child.AuthorPseudonym,
                            RoleName = child.RoleName,
                            StaticsByMonth = new Dictionary<string, float>()
                        };
                        dataToStatics.StaticsByMonth.TryAdd(date, child.RoyaltyCoefficient);
                        authorStatic.Add(dataToStatics);
                    }
                }
            }
            return await ConvertToStaticRoyalFundDetailByAuthors(authorStatic, queryModel);
        }

        /// <summary>
        /// Each author gets exactly DaysInMonth values, where index 0 is day 1 and a day with no
        /// sum is 0. In a 30-day month, sums only on the 2nd and 15th give 30 values that are
        /// non-zero at indexes 1 and 14.
        /// </summary>
        private async Task<List<ETLStaticRoyalFundDetailByAuthor>> ConvertToStaticRoyalFundDetailByAuthors(List<ETLRoyaltyFundDetailsGroupByAuthorsModel> eTLRoyaltyFundDetailsGroupByAuthorsModels, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            var eTLStaticRoyalFundDetailByAuthors = new List<ETLStaticRoyalFundDetailByAuthor>();
            // Throws ArgumentOutOfRangeException when Month is not 1 to 12 or Year is outside
            // DateTime's range.
            var daysInMonth = System.DateTime.DaysInMonth(queryModel.Year, queryModel.Month);
            foreach (var item in eTLRoyaltyFundDetailsGroupByAuthorsModels) 
            {
                var itemStatic = new ETLStaticRoyalFundDetailByAuthor
                {
                    AuthorId = item.AuthorId,
                    Month = queryModel.Month,
                    Year = queryModel.Year,
                    AuthorName = item.AuthorName,
                    AuthorPseudonym = item.AuthorPseudonym,
                    RoleName = item.RoleName,
                    StaticsByMonth = new List<float>()
                };
                for (int i = 1; i <= daysInMonth; i++)
                {
                    // Uses the same format as the keys written in StaticsGroupByAuthors, so sums
                    // for dates outside this month are never read.
                    System.DateTime dateTime = new System.DateTime(queryModel.Year, queryModel.Month, i);
                    string formattedDate = dateTime.ToString("yyyy-MM-dd");
                    if(item.StaticsByMonth.ContainsKey(formattedDate))
                    {
                        itemStatic.StaticsByMonth.Add(item.StaticsByMonth[formattedDate]);
                    }
                    else
                    {
                        itemStatic.StaticsByMonth.Add(0);
                    }
                }
                eTLStaticRoyalFundDetailByAuthors.Add(itemStatic);
            }
            return eTLStaticRoyalFundDetailByAuthors;
        }
    }
}
