/*
 * Looks up a revenue's details by revenue code after rejecting blank codes. The entity manager
 * returns the DTO itself rather than a Response, so here a null result is what signals failure.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class GetRevenueDetailsHandler : IHandlerWrapper<GetRevenueDetailsQuery, RevenueDetailsDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetRevenueDetailsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<RevenueDetailsDto>> Handle(GetRevenueDetailsQuery request, CancellationToken cancellationToken)
        {
            // A null code, an empty code and a whitespace-only code all fail here, before any
            // lookup is made.
            if (string.IsNullOrEmpty(request.RevenueCode?.Trim()))
                return new Response<RevenueDetailsDto>(null, false, "The request does not contain any valid Revenue Code. Kindly check and try again.");

            // No cancellation token is passed to this call, so cancelling the request does not
            // reach the lookup.
            var result = await _entityManager.GetRevenueDetailsAsync(request);
            if (result == null)
            {
                // The failure text echoes the code as it was sent, while the success text uses
                // result.RevenueCode, as in "Transaction Successful : " followed by that code.
                return new Response<RevenueDetailsDto>(null, false, "Transaction Unsuccessful : " + request.RevenueCode);
            }

            return new Response<RevenueDetailsDto>(result, true, "Transaction Successful : " + result.RevenueCode);
        }
    }
}
