/*
 * Request for a CollectionRevenueDto list by agency id and mode; both are non-nullable, so unset
 * values read as 0.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetAllRevenueByAgencyIdForPaymentsQuery: IRequestWrapper<List<CollectionRevenueDto>>
    {
        [Required] 
        public long AgencyId { get; set; }
        [Required]
        public int Mode { get; set; }
    }
}
