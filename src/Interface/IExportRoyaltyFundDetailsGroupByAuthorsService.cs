/*
 * Declares an export that filters royalty fund details by query model and application, returning
 * an in-memory stream.
 */
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface
{
    public interface IExportRoyaltyFundDetailsGroupByAuthorsService
    {
        Task<MemoryStream> Export(
            Guid applicationId,
            ETLRoyaltyFundDetailsQueryModel queryModel
        );
    }
}
