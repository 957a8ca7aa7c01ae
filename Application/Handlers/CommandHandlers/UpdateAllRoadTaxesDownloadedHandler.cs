/*
 * Marks a batch of road-taxes records as downloaded, in the same way as the details variant but
 * with its own command and response types. An empty list is refused; otherwise the entity
 * manager's result is relayed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using AutoMapper;
using MediatR;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;

namespace Application.Handlers.CommandHandlers
{
    public class UpdateAllRoadTaxesDownloadedHandler : Wrappers.IHandlerWrapper<UpdateAllRoadTaxesDownloadedCommand, UpdateRoadTaxesDownloadedResponse>,
        IRequestHandler<UpdateAllRoadTaxesDownloadedCommand, Response<UpdateRoadTaxesDownloadedResponse>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;


        public UpdateAllRoadTaxesDownloadedHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;

        }

        /// <summary>
        /// The count check only guards against zero items; duplicate or invalid entries in the list
        /// are not checked here.
        /// </summary>
        public async Task<Response<UpdateRoadTaxesDownloadedResponse>> Handle(UpdateAllRoadTaxesDownloadedCommand request, CancellationToken cancellationToken)
        {

            // An empty list returns this message; a null list throws on Count instead.
            if (request.collectionReportDetails.Count <= 0) return new Response<UpdateRoadTaxesDownloadedResponse>(null, false, $"The request does not contain any valid Payment Ref. No. Kindly contact the Administrator.");


            // Result fields are copied into a fresh response with no further checks.
            var payment = await _entityManager.UpdateAllRoadTaxesDownloaded(request, cancellationToken);


            // Data is returned on both success and failure, so callers must read the flag rather
            // than testing whether data is null.
            return new Response<UpdateRoadTaxesDownloadedResponse>(payment.Data, payment.Succeeded, payment.Message);
        }
    }
}
