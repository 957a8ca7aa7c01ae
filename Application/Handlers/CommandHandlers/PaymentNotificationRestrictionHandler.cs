/*
 * MediatR handler that checks a batch of payment notifications against collection restrictions
 * through ValidatePaymentNotificationRestriction. When no result object comes back, it creates one
 * result per requested payment reference from the overall status code and message. It then returns
 * the results with the entity manager's status flag and a fixed "received" message.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using Application.Models.Collections;
using AutoMapper;
using MediatR;

namespace Application.Handlers.CommandHandlers
{
    public class PaymentNotificationRestrictionHandler : Wrappers.IHandlerWrapper<PaymentNotificationRestrictionCommand, CollectionReportOutput>,
        IRequestHandler<PaymentNotificationRestrictionCommand,Response<CollectionReportOutput>>
    {
        private readonly IEntityManager _entityManager;

        public PaymentNotificationRestrictionHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<CollectionReportOutput>> Handle(PaymentNotificationRestrictionCommand request, CancellationToken cancellationToken)
        {

            var postNotificationResponse = await _entityManager.ValidatePaymentNotificationRestriction(request.CollectionValidationRequest, cancellationToken);

            // Only a null result triggers the fallback; an object with an empty list is returned
            // as is, unlike the batch notification handler.
            if (postNotificationResponse.ResponseObject == null)
            {
                postNotificationResponse.ResponseObject = new CollectionReportOutput
                {
                    MerchantCode = request.CollectionValidationRequest.MerchantCode,
                    CollectionReports = request.CollectionValidationRequest.CollectionReportValidationRequests.Select(x => new CollectionReportResponse
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        StatusCode = postNotificationResponse.StatusCode,
                        StatusMessage = postNotificationResponse.StatusMessage

                    }).ToList()
                };

            }

            // The message is the same fixed text whatever the status, so callers must read the
            // flag and the per-item statuses for the outcome.
            return new Response<CollectionReportOutput>(postNotificationResponse.ResponseObject, postNotificationResponse.Status, $"Transaction received successfully. Kindly review status details.");
        }
    }
}
