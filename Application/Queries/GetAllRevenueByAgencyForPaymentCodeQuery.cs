/*
 * Request for a CollectionRevenueDto list for one agency id; InvoicePurpose is a plain bool that
 * defaults to false.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetAllRevenueByAgencyForPaymentCodeQuery : IRequestWrapper<List<CollectionRevenueDto>>
    {
        [Required]
        public long AgencyId { get; set; }
        public bool InvoicePurpose { get; set; }
    }
}
