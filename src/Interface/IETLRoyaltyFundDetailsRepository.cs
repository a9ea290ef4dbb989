/*
 * Declares the repository contract for royalty fund detail rows scoped by application: a paged
 * query, an unpaged list using the same query model, and a save.
 */
using GALREVAN.Framework.Common;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface
{
    public interface IETLRoyaltyFundDetailsRepository
	{
		Task<Pagination<ETLRoyaltyFundDetailsByPublishStartDate>> GetAllAsync(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel);
		Task<List<ETLRoyaltyFundDetailsByPublishStartDate>> ListAllAsync(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel);
		Task SaveAsync(Guid applicationId, ETLRoyaltyFundDetailsRequestModel model);
	}
}
