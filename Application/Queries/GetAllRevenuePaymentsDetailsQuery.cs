/*
 * Request for a CollectionRevenueAgenciesDto list; only SecretKey carries Required, while
 * RevenueCode and Purpose may be null.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetAllRevenuePaymentsDetailsQuery : IRequestWrapper<List<CollectionRevenueAgenciesDto>>
    {
        [Required]
        public string SecretKey { get; set; }
        public string RevenueCode { get; set; }
        public string Purpose { get; set; }
    }
}
