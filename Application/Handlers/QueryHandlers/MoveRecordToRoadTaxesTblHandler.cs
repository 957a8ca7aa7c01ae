/*
 * Asks the entity manager to move the record for a customer id into the road taxes table,
 * rejecting blank ids first. The response never carries data; the flag and message report the
 * outcome.
 */
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class MoveRecordToRoadTaxesTblHandler : IHandlerWrapper<MoveRecordToRoadTaxesTblQuery, string>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public MoveRecordToRoadTaxesTblHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(MoveRecordToRoadTaxesTblQuery request, CancellationToken cancellationToken)
        {
            // A null id, an empty id and a whitespace-only id all fail here, and the manager is
            // not called.
            if (string.IsNullOrEmpty(request.CustomerId?.Trim()))
                return new Response<string>(null, false, "The request does not contain any valid Customer Id.");

            var result = await _entityManager.MoveRecordToRoadTaxesTblByCustomerId(request.CustomerId, cancellationToken);
            if (!result.Succeeded)
            {
                // The failure text is the manager's message behind the fixed "Transaction
                // Unsuccessful : " prefix.
                return new Response<string>(null, false, "Transaction Unsuccessful : " + result.Message);
            }

            // On success the data stays null and the manager's message is used, with null turned
            // into an empty string.
            return new Response<string>(null,true, result.Message ?? "");
        }
    }
}
