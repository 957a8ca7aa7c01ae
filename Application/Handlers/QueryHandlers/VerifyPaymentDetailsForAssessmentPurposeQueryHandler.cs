/*
 * Verifies payment details for assessment through the entity manager and copies its data, success
 * flag and message into a PaymentDetails response. The handler adds no checks or fixed texts of
 * its own.
 */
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
    public class VerifyPaymentDetailsForAssessmentPurposeQueryHandler : IHandlerWrapper<VerifyPaymentDetailsForAssessmentPurposeQuery, PaymentDetails>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public VerifyPaymentDetailsForAssessmentPurposeQueryHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<PaymentDetails>> Handle(VerifyPaymentDetailsForAssessmentPurposeQuery request, CancellationToken cancellationToken)
        {
            // The whole query is passed on, so any validation of its fields happens only beyond
            // this handler.
            var result = await _entityManager.VerifyPaymentDetailsForAssessmentPurposeAsync(request, cancellationToken);
            // A failed result keeps whatever data and message the manager produced, since nothing
            // is replaced here.
            return new Response<PaymentDetails>(result.Data, result.Succeeded, result.Message);
        }
    }
}
