/*
 * Request for the RevenueDetailsDto of one revenue code, which carries Required.
 */
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetRevenueDetailsQuery : IRequestWrapper<RevenueDetailsDto>
    {
        [Required] public string RevenueCode { get; set; }

    }
}
