/*
 * Marks a batch of road-taxes detail records as downloaded. The command must hold a non-empty
 * list; the entity manager then does the update, and its typed result is copied into the response
 * returned through MediatR.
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
    public class UpdateAllRoadTaxesDetailsDownloadedHandler : Wrappers.IHandlerWrapper<UpdateAllRoadTaxesDetailsDownloadedCommand, UpdateRoadTaxesDetailsDownloadedResponse>,
        IRequestHandler<UpdateAllRoadTaxesDetailsDownloadedCommand, Response<UpdateRoadTaxesDetailsDownloadedResponse>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;


        public UpdateAllRoadTaxesDetailsDownloadedHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;

        }

        /// <summary>
        /// Unlike the single-record handlers, this handler passes the data part of the response
        /// through, so the entity manager's result object reaches the caller.
        /// </summary>
        public async Task<Response<UpdateRoadTaxesDetailsDownloadedResponse>> Handle(UpdateAllRoadTaxesDetailsDownloadedCommand request, CancellationToken cancellationToken)
        {

            // An empty list is rejected early; a null list throws on Count instead.
            if (request.collectionReportDetails.Count <= 0) return new Response<UpdateRoadTaxesDetailsDownloadedResponse>(null, false, $"The request does not contain any valid Payment Ref. No. Kindly contact the Administrator.");


            // Data, success flag and message from the entity manager are passed through as they
            // are.
            var payment = await _entityManager.UpdateAllRoadTaxesDetailsDownloaded(request, cancellationToken);


            // A failed update still returns whatever data the entity manager supplied, alongside a
            // false flag.
            return new Response<UpdateRoadTaxesDetailsDownloadedResponse>(payment.Data, payment.Succeeded, payment.Message);
        }
    }
}
