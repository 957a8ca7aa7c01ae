/*
 * Verifies receipt details through the entity manager and wraps the outcome in a
 * VerifyReceiptsDetailsResponse response. Success is judged only by whether data came back, not by
 * the manager's own flag.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class VerifyReceiptsDetailsHandler : IHandlerWrapper<VerifyReceiptsDetailsQuery, VerifyReceiptsDetailsResponse>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public VerifyReceiptsDetailsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<VerifyReceiptsDetailsResponse>> Handle(VerifyReceiptsDetailsQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.VerifyReceiptsDetailsAsync(request, cancellationToken);
            // A null Data counts as failure even if result.Succeeded were true, and non-null Data
            // counts as success even if it were false.
            if (result.Data == null)
            {
                // The manager's message is not passed on, so the failure text is always this fixed
                // string.
                return new Response<VerifyReceiptsDetailsResponse>(null, false, "Transaction Unsuccessful");
            }

            return new Response<VerifyReceiptsDetailsResponse>(result.Data, true, "Transaction Successful.");
        }
    }
}
