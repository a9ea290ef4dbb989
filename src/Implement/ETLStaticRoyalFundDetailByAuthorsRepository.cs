/*
 * Reads and replaces stored per-author daily royalty statistics for an application, month and
 * year. BuildQuery applies the fixed application, month and year filters plus any optional author
 * and article type filters, and ListAllAsync runs that query. SaveAsync works as a replace: it
 * removes the matching stored rows and adds the request's rows, stamped with the request's keys,
 * in one SaveChangesAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GALREVAN.Framework.Constants;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendDb;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Implement
{
    public class ETLStaticRoyalFundDetailByAuthorsRepository : IETLStaticRoyalFundDetailByAuthorsRepository
    {
        private readonly RoyaltyFundsMngExtendDbContext _dbContext;

        public ETLStaticRoyalFundDetailByAuthorsRepository(RoyaltyFundsMngExtendDbContext dbContext)
        {
            _dbContext = dbContext;

        }

        public async Task<List<ETLStaticRoyalFundDetailByAuthor>> ListAllAsync(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            var source = BuildQuery(applicationId, queryModel);
            return await source.ToListAsync();
        }

        /// <summary>
        /// The removal and the inserts are only queued until the single SaveChangesAsync, so EF
        /// Core writes them in one call. Returns the row objects that were passed in, now stamped.
        /// </summary>
        public async Task<List<ETLStaticRoyalFundDetailByAuthor>> SaveAsync(Guid applicationId, ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel eTLStaticRoyalFundDetailByAuthors)
        {
            var source = _dbContext.ETLStaticRoyalFundDetailByAuthors.AsNoTracking()
                .Where(x => x.ApplicationId == applicationId && x.Month == eTLStaticRoyalFundDetailByAuthors.Month && x.Year == eTLStaticRoyalFundDetailByAuthors.Year
                && x.ArticleType == eTLStaticRoyalFundDetailByAuthors.ArticleType);

            // Without AuthorId, every author's rows for the month and ArticleType are removed.
            // With it, only that author's rows are removed, but all request rows are still
            // inserted whatever their AuthorId.
            if (eTLStaticRoyalFundDetailByAuthors.AuthorId.HasValue)
            {
                source = source.Where(x => x.AuthorId == eTLStaticRoyalFundDetailByAuthors.AuthorId);
            }
            // The rows are loaded untracked, and RemoveRange then attaches them and marks them for
            // deletion.
            _dbContext.ETLStaticRoyalFundDetailByAuthors.RemoveRange(source.ToList());
            foreach (var item in eTLStaticRoyalFundDetailByAuthors.ETLStaticRoyalFundDetailByAuthors)
            {
                // Each row takes the request's application, month, year and ArticleType, so a later
                // save or list for the same ones finds it.
                item.ArticleType = eTLStaticRoyalFundDetailByAuthors.ArticleType;
                item.ApplicationId = applicationId;
                item.Month = eTLStaticRoyalFundDetailByAuthors.Month;
                item.Year = eTLStaticRoyalFundDetailByAuthors.Year;
                item.CreateTracking(Constants.UserConstants.InternalSystemUserId);
            }
            _dbContext.ETLStaticRoyalFundDetailByAuthors.AddRange(eTLStaticRoyalFundDetailByAuthors.ETLStaticRoyalFundDetailByAuthors);
            await _dbContext.SaveChangesAsync();
            return eTLStaticRoyalFundDetailByAuthors.ETLStaticRoyalFundDetailByAuthors;
        }

        /// <summary>
        /// Application, month and year always filter. Each optional filter is an exact match that
        /// is skipped when AuthorId is null or the string is null or empty, so an empty AuthorName
        /// means any name. Unlike in SaveAsync, ArticleType is optional here.
        /// </summary>
        protected IQueryable<ETLStaticRoyalFundDetailByAuthor> BuildQuery(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            var source = _dbContext.ETLStaticRoyalFundDetailByAuthors.Where(x=> x.ApplicationId == applicationId && x.Month == queryModel.Month && x.Year == queryModel.Year);
            if (queryModel.AuthorId.HasValue)
            {
                source = source.Where(x => x.AuthorId == queryModel.AuthorId.Value);
            }
            if (!string.IsNullOrEmpty(queryModel.AuthorName))
            {
                source = source.Where(x => x.AuthorName == queryModel.AuthorName);
            }
            if (!string.IsNullOrEmpty(queryModel.AuthorPseudonym))
            {
                source = source.Where(x => x.AuthorPseudonym == queryModel.AuthorPseudonym);
            }
            if (!string.IsNullOrEmpty(queryModel.ArticleType))
            {
                source = source.Where(x => x.ArticleType == queryModel.ArticleType);
            }
            return source;
        }

    }
}
