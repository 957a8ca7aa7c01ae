/*
 * CreateRevenueDto plus a destination agency code, as a request typed
 * IRequestWrapper<RevenueResponseDto>.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class CreateRevenueCommand : CreateRevenueDto, IRequestWrapper<RevenueResponseDto>
    {
        public string DestinationAgencyCode { get; set; }
    }
}
