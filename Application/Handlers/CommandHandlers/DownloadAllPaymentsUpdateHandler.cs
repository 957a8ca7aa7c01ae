/*
 * MediatR handler that marks a batch of collection reports as downloaded. It rejects a request
 * with no update details, then passes the whole command to the entity manager's
 * UpdateAllPaymentsDownloaded. The result's data, success flag and message are copied into a new
 * Response. The injected mapper is stored but not used here.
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
using Application.Dtos;

namespace Application.Handlers.CommandHandlers
{
    public class DownloadAllPaymentsUpdateHandler : Wrappers.IHandlerWrapper<DownloadAllPaymentsUpdateCommand, CollectionReportUpdateResponse>,
        IRequestHandler<DownloadAllPaymentsUpdateCommand, Response<CollectionReportUpdateResponse>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;
 

        public DownloadAllPaymentsUpdateHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;

        }

        public async Task<Response<CollectionReportUpdateResponse>> Handle(DownloadAllPaymentsUpdateCommand request, CancellationToken cancellationToken)
        {

            // An empty detail list fails at once with a fixed message, and the entity manager is
            // never called.
            if (request.collectionReportUpdateDetails.Count <= 0) return new Response<CollectionReportUpdateResponse>(null, false, $"The request does not contain any valid Payment Ref. No. Kindly contact the Administrator.");
           

            var payment = await _entityManager.UpdateAllPaymentsDownloaded(request, cancellationToken);

            // Rewraps the entity manager's result field by field, so the caller sees its data,
            // flag and message unchanged.
            return new Response<CollectionReportUpdateResponse>(payment.Data, payment.Succeeded, payment.Message);
        }
    }
}
