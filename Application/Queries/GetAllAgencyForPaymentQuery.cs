/*
 * Request for a CollectionAgencyDto list by merchant and mode; Mode is a non-nullable int, so an
 * absent value reads as 0.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetAllAgencyForPaymentQuery : IRequestWrapper<List<CollectionAgencyDto>>
    {
        [Required]
        public string MerchantCode { get; set; }
        [Required]
        public int Mode { get; set; }
    }
}
