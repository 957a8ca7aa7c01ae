/*
 * Handles a local receipt-print command: it rejects a blank payment reference, asks the entity
 * manager to print the receipt, and turns the result's success flag into a text response whose
 * data is always null.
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
    internal sealed class PrintReceiptLocalCommandHandler : Wrappers.IHandlerWrapper<PrintReceiptLocalCommand, string>,
        IRequestHandler<PrintReceiptLocalCommand, Response<string>>
    {

        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public PrintReceiptLocalCommandHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(PrintReceiptLocalCommand request, CancellationToken cancellationToken)
        {
            // Null is not handled here: Trim throws before the empty check can run.
            if (string.IsNullOrEmpty(request.PaymentRefNumber.Trim())) return new Response<string>(null, false, $"The request does not contain any valid Payment Ref. Number. Kindly contact the Administrator.");

            // Reaching this call means the trimmed reference had at least one non-whitespace
            // character, yet the request is forwarded with its untrimmed value.
            var payment = await _entityManager.PrintReceiptLocalAsync(request, cancellationToken);

            if (payment.IsSuccessful == false)
            {
                // The failure text is a fixed prefix plus the entity manager's reason; for
                // example, a reason of "Not found" gives "Transaction Unsuccessful : Not found".
                return new Response<string>(null, false, $"Transaction Unsuccessful : {payment.StatusMessage}");
            }

            // Unlike most handlers here, success also appends the entity manager's message, which
            // may carry receipt details.
            return new Response<string>(null, true, $"Transaction Successful. {payment.StatusMessage}");
        }
    }
}
