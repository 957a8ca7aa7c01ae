/*
 * Forwards a payment verification query to the entity manager and returns its response, a list of
 * PaymentDetails, exactly as received.
 */
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using MediatR;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class VerifyPaymentHandler : IHandlerWrapper<VerifyPaymentQuery, List<PaymentDetails>>
    {
        private readonly IEntityManager _entityManager;

        public VerifyPaymentHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<PaymentDetails>>> Handle(VerifyPaymentQuery request, CancellationToken cancellationToken)
        {
            // No input checks or message changes are made here.
            return await _entityManager.VerifyPaymentAsync(request, cancellationToken);
        }
    }
}
