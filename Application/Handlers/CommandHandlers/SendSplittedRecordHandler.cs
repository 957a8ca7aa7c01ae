/*
 * Sends a split payment record onward for one payment reference. It rejects a blank reference,
 * calls the entity manager, and maps the returned success flag to a text response with null data.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using AutoMapper;
using MediatR;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using System;

namespace Application.Handlers.CommandHandlers
{
    public class SendSplittedRecordHandler : Wrappers.IHandlerWrapper<SendSplittedRecordCommand, string>,
        IRequestHandler<SendSplittedRecordCommand, Response<string>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public SendSplittedRecordHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(SendSplittedRecordCommand request, CancellationToken cancellationToken)
        {
            // Trim throws on a null reference number; only empty or whitespace values get this
            // message.
            if (string.IsNullOrEmpty(request.PaymentRefNumber.Trim())) return new Response<string>(null, false, $"The request does not contain any valid Payment Ref. Number. Kindly contact the Administrator.");

            // Copies the split record into the collection report table for this payment reference.
            var payment = await _entityManager.SendSplittedRecordToCollectionReportTableAsync(request, cancellationToken);

            // The entity manager's StatusMessage is used only on failure; on success it is
            // dropped.
            if (payment.IsSuccessful == false)
            {
                // For example, a reason of "Not found" yields "Transaction Unsuccessful : Not
                // found", with no data attached.
                return new Response<string>(null, false, $"Transaction Unsuccessful : {payment.StatusMessage}");
            }

            // The fixed text is the same for every successful call, whatever the entity manager
            // reported.
            return new Response<string>(null, true, $"Transaction Successful.");
        }
    }
}
