/*
 * Declares the service-level counterpart of the per-author statistics repository, mirroring both
 * of its method signatures exactly, including the shared query model and entity list results.
 */
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface
{
    public interface IETLStaticRoyalFundDetailByAuthorsService
    {
        Task<List<ETLStaticRoyalFundDetailByAuthor>> SaveAsync(
            Guid applicationId,
            ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel eTLStaticRoyalFundDetailByAuthors
        );

        Task<List<ETLStaticRoyalFundDetailByAuthor>> ListAllAsync(
            Guid applicationId,
            ETLRoyaltyFundDetailsQueryModel queryModel
        );
    }
}
