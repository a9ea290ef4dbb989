/*
 * Rebuilds and reads one application's royalty fund detail rows for a month. SaveAsync runs a
 * stored procedure over that month's date range through Dapper on the DbContext's own connection,
 * stamps each result with the month and year, deletes the stored rows for that application, month
 * and year, and then inserts the new rows. GetAllAsync and ListAllAsync share BuildQuery's
 * filtering; the first pages and sorts the result, the second loads every match.
 */
using Dapper;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.Constants;
using GALREVAN.Framework.DB.Extensions;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendDb;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Implement
{
    public class ETLRoyaltyFundDetailsRepository : IETLRoyaltyFundDetailsRepository
    {
        private readonly RoyaltyFundsMngExtendDbContext _dbContext;
        public ETLRoyaltyFundDetailsRepository(RoyaltyFundsMngExtendDbContext dbcontext)
        {
            _dbContext = dbcontext;
        }
        public async Task<Pagination<ETLRoyaltyFundDetailsByPublishStartDate>> GetAllAsync(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            // CurrentPage and PageSize must be set, since calling .Value on a null nullable throws
            // InvalidOperationException.
            return await BuildQuery(applicationId, queryModel).GetPagedAsync(queryModel.CurrentPage.Value, queryModel.PageSize.Value, queryModel.Sort);
        }

        public async Task<List<ETLRoyaltyFundDetailsByPublishStartDate>> ListAllAsync(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            return await BuildQuery(applicationId, queryModel).ToListAsync();
        }

        public async Task SaveAsync(Guid applicationId, ETLRoyaltyFundDetailsRequestModel queryModel)
        {
            // The procedure runs before anything is deleted, so a failure there leaves the stored
            // rows untouched.
            var models = await SelectDataTaskStatistics(applicationId, queryModel);
            // Enumerating the no-tracking query loads the month's rows, and RemoveRange attaches
            // them as deleted; the save below commits the deletion before any insert.
            _dbContext.ETLRoyaltyFundDetails.RemoveRange(_dbContext.ETLRoyaltyFundDetails.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.Month == queryModel.Month && x.Year == queryModel.Year));
            await _dbContext.SaveChangesAsync();
            foreach (var item in models)
            {
                // New rows are attributed to the internal system user, not to the caller.
                item.CreateTracking(Constants.UserConstants.InternalSystemUserId);
            }
            _dbContext.ETLRoyaltyFundDetails.AddRange(models);
            await _dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Month and year are always matched; each optional filter adds an AND condition only when
        /// it is set, and a null or empty ArticleType is skipped.
        /// </summary>
        protected virtual IQueryable<ETLRoyaltyFundDetailsByPublishStartDate> BuildQuery(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            var query = _dbContext.ETLRoyaltyFundDetails
                .AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.Month == queryModel.Month && x.Year == queryModel.Year);
            if (queryModel.AuthorId.HasValue)
            {
                query = query.Where(q => q.AuthorId == queryModel.AuthorId);
            }
            if (queryModel.ArticleId.HasValue)
            {
                query = query.Where(q => q.ArticleId == queryModel.ArticleId);
            }
            if (queryModel.RoyaltyTypeId.HasValue)
            {
                query = query.Where(q => q.RoyaltyTypeId == queryModel.RoyaltyTypeId);
            }
            if (!string.IsNullOrEmpty(queryModel.ArticleType))
            {
                query = query.Where(q => q.ArticleType == queryModel.ArticleType);
            }
            if (queryModel.StandardRoyaltyTypeId.HasValue)
            {
                query = query.Where(q => q.StandardRoyaltyTypeId == queryModel.StandardRoyaltyTypeId);
            }
            if (queryModel.DepartmentGroupId.HasValue)
            {
                query = query.Where(q => q.DepartmentGroupId == queryModel.DepartmentGroupId);
            }
            if (queryModel.ParentId.HasValue)
            {
                query = query.Where(q => q.ParentId == queryModel.ParentId);
            }
            if (queryModel.ParentStatus.HasValue)
            {
                query = query.Where(q => q.ParentStatus == queryModel.ParentStatus);
            }
            return query;
        }

        private async Task<IEnumerable<ETLRoyaltyFundDetailsByPublishStartDate>> SelectDataTaskStatistics(Guid applicationId, ETLRoyaltyFundDetailsRequestModel model)
        {
            // Covers the whole calendar month: for month 2 of a leap year DaysInMonth returns 29,
            // so toDate is day 29 at 23:59:59. A month outside 1–12 makes the DateTime constructor
            // throw.
            var fromDate = new DateTime(model.Year, model.Month, 1);
            var toDate = new DateTime(model.Year, model.Month, DateTime.DaysInMonth(model.Year, model.Month), 23, 59, 59);

            // Dapper buffers results by default, so the loop below changes objects that are later
            // returned and saved.
            var result = await _dbContext.Database.GetDbConnection().QueryAsync<ETLRoyaltyFundDetailsByPublishStartDate>(
                "RoyaltyFundDetailByPublishStartDate",
                new
                {
                    applicationId,
                    fromDate,
                    toDate
                },
                commandType: CommandType.StoredProcedure);
            // Setting Month and Year lets the saved rows match the filters used by BuildQuery and
            // by the delete in SaveAsync.
            foreach (var item in result)
            {
                item.Month = model.Month;
                item.Year = model.Year;
            }
            return result;
        }

    }
}
