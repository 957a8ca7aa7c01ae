/*
 * Gets road taxes payment notification details for a customer id from the entity manager,
 * rejecting blank ids first. On failure, any data is dropped and the manager's message follows a
 * fixed prefix. On success, both the data and the manager's own message are kept.
 */
using Application.Interfaces;
using Application.Models;
using Application.Models.AutoRegPaymentNotification;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class GetRoadTaxesPaymentDetailsBycustomerIdHandler : IHandlerWrapper<GetRoadTaxesPaymentDetailsBycustomerIdQuery, RoadTaxesPaymentNotificationOnDemand>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetRoadTaxesPaymentDetailsBycustomerIdHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<RoadTaxesPaymentNotificationOnDemand>> Handle(GetRoadTaxesPaymentDetailsBycustomerIdQuery request, CancellationToken cancellationToken)
        {
            // A null id, an empty id and a whitespace-only id are all rejected here, so the
            // manager is only called with an id that has some visible text.
            if (string.IsNullOrEmpty(request.CustomerId?.Trim()))
                return new Response<RoadTaxesPaymentNotificationOnDemand>(null, false, "The request does not contain any valid Customer Id.");

            // Only the customer id string is passed, not the whole query object.
            var result = await _entityManager.GetRoadTaxesPaymentDetailsBycustomerId(request.CustomerId, cancellationToken);
            if (!result.Succeeded)
            {
                return new Response<RoadTaxesPaymentNotificationOnDemand>(null, false, "Transaction Unsuccessful : " + result.Message);
            }

            // The manager's message is kept on success, with a null message turned into an empty
            // string rather than left null.
            return new Response<RoadTaxesPaymentNotificationOnDemand>(result.Data,true, result.Message ?? "");
        }
    }
}
