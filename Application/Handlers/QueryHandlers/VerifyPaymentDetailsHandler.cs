/*
 * Verifies payment details through the entity manager and copies its data, success flag and
 * message into a new PaymentDetails response, without checks or rewording.
 */
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class VerifyPaymentDetailsHandler : IHandlerWrapper<VerifyPaymentDetailsQuery, PaymentDetails>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public VerifyPaymentDetailsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<PaymentDetails>> Handle(VerifyPaymentDetailsQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.VerifyPaymentDetailsAsync(request, cancellationToken);
            // The three parts are copied as they are, so on failure callers see the manager's own
            // message and whatever data it returned.
            return new Response<PaymentDetails>(result.Data, result.Succeeded, result.Message);
        }
    }
}
