/*
 * MediatR handler that runs payment splitting for one payment reference. It checks the reference,
 * calls ProcessPaymentSplittingAsync, and reports only success or failure, never any data. The
 * mapper is injected but not used.
 */
using System;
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
    public class PaymentSplittingHandler : Wrappers.IHandlerWrapper<PaymentSplittingCommand, string>,
        IRequestHandler<PaymentSplittingCommand, Response<string>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public PaymentSplittingHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(PaymentSplittingCommand request, CancellationToken cancellationToken)
        {
            // A reference of only whitespace becomes empty after Trim and is rejected without
            // calling the entity manager.
            if (string.IsNullOrEmpty(request.PaymentRefNumber.Trim())) return new Response<string>(null, false, $"The request does not contain any valid Payment Ref. Number. Kindly contact the Administrator.");
            var payment = await _entityManager.ProcessPaymentSplittingAsync(request, cancellationToken);

            // Failure prefixes the entity manager's status message. For example, "X" becomes
            // "Transaction Unsuccessful : X".
            if (payment.IsSuccessful == false)
            {
                return new Response<string>(null, false, $"Transaction Unsuccessful : {payment.StatusMessage}");
            }

            return new Response<string>(null, true, $"Transaction Successful.");
        }
    }
}
