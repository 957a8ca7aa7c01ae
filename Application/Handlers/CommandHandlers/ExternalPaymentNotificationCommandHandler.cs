/*
 * MediatR handler for external payment notifications carrying a batch of collection reports. It
 * sends the command to ExternalPaymentNotificationAsync in the second argument slot, with null in
 * the first. If the reply has no per-payment results, it builds one result for each input payment
 * reference, each carrying the overall status code and message. On failure the returned message is
 * replaced by a fixed text that points the caller to those per-item details.
 */
using System;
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
    public class ExternalPaymentNotificationCommandHandler : Wrappers.IHandlerWrapper<ExternalPaymentNotificationCommand, CollectionReportOutput>,
        IRequestHandler<ExternalPaymentNotificationCommand, Response<CollectionReportOutput>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public ExternalPaymentNotificationCommandHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<CollectionReportOutput>> Handle(ExternalPaymentNotificationCommand request, CancellationToken cancellationToken)
        {

            var postNotificationResponse = await _entityManager.ExternalPaymentNotificationAsync(null, request, cancellationToken);

            // The check is true when ResponseObject, its list or any entry is missing. For
            // example, a 3-item request with a null reply yields 3 results that share the
            // top-level code and message.
            if (postNotificationResponse.ResponseObject?.CollectionReports?.Any() != true)
            {
                postNotificationResponse.ResponseObject = new CollectionReportOutput
                {
                    MerchantCode = request.CollectionReportInputDetails.MerchantCode,
                    CollectionReports = request.CollectionReportInputDetails.CollectionReports.Select(x => new CollectionReportResponse
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        StatusCode = postNotificationResponse.StatusCode,
                        StatusMessage = postNotificationResponse.StatusMessage

                    }).ToList()
                };

            }

            // The Status flag stays false, but the message tells the caller the transaction was
            // received, so the per-item status entries carry the real outcome.
            if (!postNotificationResponse.Status)
            {
                return new Response<CollectionReportOutput>(postNotificationResponse.ResponseObject, postNotificationResponse.Status, $"Transaction received successfully. Kindly review status details.");
            }

            // On success the entity manager's own status message is passed through.
            return new Response<CollectionReportOutput>(postNotificationResponse.ResponseObject, postNotificationResponse.Status, postNotificationResponse.StatusMessage);
        }
    }
}
