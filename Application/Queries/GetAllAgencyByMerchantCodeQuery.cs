/*
 * Request for a CollectionAgencyDto list for one merchant; MerchantCode carries Required, and
 * BillPurpose may be left null.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetAllAgencyByMerchantCodeQuery : IRequestWrapper<List<CollectionAgencyDto>>
    {
        [Required]
        public string MerchantCode { get; set; }
        public string BillPurpose { get; set; }
    }
}
