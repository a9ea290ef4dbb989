/*
 * Declares the asynchronous service contract for royalty fund detail records. Every call is scoped
 * by an application id, and all three reads share one query model.
 */
using GALREVAN.Framework.Common;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface
{
    public interface IETLRoyaltyFundDetailsServicecs
    {
        /// <summary>
        /// Returns one page of matching records; ListAllAsync returns the same record type as a
        /// plain list without the paging wrapper.
        /// </summary>
        Task<Pagination<ETLRoyaltyFundDetailsByPublishStartDate>> GetAllAsync(
            Guid applicationId,
            ETLRoyaltyFundDetailsQueryModel queryModel
        );

        Task<List<ETLRoyaltyFundDetailsByPublishStartDate>> ListAllAsync(
            Guid applicationId,
            ETLRoyaltyFundDetailsQueryModel queryModel
        );

        /// <summary>
        /// Yields per-author statistic entities rather than individual detail records.
        /// </summary>
        Task<List<ETLStaticRoyalFundDetailByAuthor>> StaticsGroupByAuthors(
            Guid applicationId,
            ETLRoyaltyFundDetailsQueryModel queryModel
        );

        /// <summary>
        /// Returns no entity, unlike the per-author SaveAsync contracts.
        /// </summary>
        Task SaveAsync(Guid applicationId, ETLRoyaltyFundDetailsRequestModel model);
    }
}
