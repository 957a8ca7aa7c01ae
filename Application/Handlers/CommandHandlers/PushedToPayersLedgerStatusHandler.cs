/*
 * Updates a payment's pushed-to-payers-ledger status through the entity manager. The result's
 * IsSuccessful flag then chooses the response, and every response it returns has null data.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using AutoMapper;
using MediatR;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;

namespace Application.Handlers.CommandHandlers
{
    public class PushedToPayersLedgerStatusHandler : Wrappers.IHandlerWrapper<PushedToPayersLedgerStatusCommand, string>,
        IRequestHandler<PushedToPayersLedgerStatusCommand, Response<string>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public PushedToPayersLedgerStatusHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(PushedToPayersLedgerStatusCommand request, CancellationToken cancellationToken)
        {

            // No input check is done here; failures surface only through the entity manager's
            // result.
            var payment = await _entityManager.UpdatePushedToPayersLedgerStatus(request, cancellationToken);

            // Only a false flag takes this branch; every other value falls through to the success
            // return.
            if (payment.IsSuccessful == false)
            {
                // Failure text carries the entity manager's reason; success returns a fixed
                // message.
                return new Response<string>(null, false, $"Transaction Unsuccessful : {payment.StatusMessage}");
            }

            // The success response carries no data and drops the entity manager's message, so
            // callers learn only that the update went through.
            return new Response<string>(null, true, $"Transaction Successful.");
        }

         
    }
}
