/*
 * Exposes stored per-author daily royalty statistics by forwarding list and save requests
 * unchanged to the injected repository. All filtering happens in the repository's query. Saving
 * there replaces the stored rows for the request's application, month, year and article type,
 * optionally limited to one author.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GALREVAN.Framework.Constants;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Implement
{
    public class ETLStaticRoyalFundDetailByAuthorsService : IETLStaticRoyalFundDetailByAuthorsService
    {
        private readonly IETLStaticRoyalFundDetailByAuthorsRepository _eTLStaticRoyalFundDetailByAuthorsRepository;

        public ETLStaticRoyalFundDetailByAuthorsService(IETLStaticRoyalFundDetailByAuthorsRepository eTLStaticRoyalFundDetailByAuthorsRepository)
        {
            _eTLStaticRoyalFundDetailByAuthorsRepository = eTLStaticRoyalFundDetailByAuthorsRepository;
        }

        public async Task<List<ETLStaticRoyalFundDetailByAuthor>> ListAllAsync(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel)
        {
            return await _eTLStaticRoyalFundDetailByAuthorsRepository.ListAllAsync(applicationId, queryModel);
        }

        /// <summary>
        /// Returns the inserted rows, with application, month, year and article type set from the
        /// request.
        /// </summary>
        public async Task<List<ETLStaticRoyalFundDetailByAuthor>> SaveAsync(Guid applicationId, ETLSaveStaticsRoyalFundDetailByAuthorsRequestModel eTLStaticRoyalFundDetailByAuthors)
        {
            return await _eTLStaticRoyalFundDetailByAuthorsRepository.SaveAsync(applicationId, eTLStaticRoyalFundDetailByAuthors);
        }
    }
}
