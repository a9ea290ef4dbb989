/*
 * Declares the storage contract for per-author royalty fund statistics, scoped by application id;
 * saving takes a request model and yields an entity list.
 */
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface
{
    public interface IETLStaticRoyalFundDetailByAuthorsRepository
    {
        Task<List<ETLStaticRoyalFundDetailByAuthor>> SaveAsync(
            Guid applicationId,
            ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel eTLStaticRoyalFundDetailByAuthors
        );

        /// <summary>
        /// Reads using the detail service's query model.
        /// </summary>
        Task<List<ETLStaticRoyalFundDetailByAuthor>> ListAllAsync(
            Guid applicationId,
            ETLRoyaltyFundDetailsQueryModel queryModel
        );
    }
}
