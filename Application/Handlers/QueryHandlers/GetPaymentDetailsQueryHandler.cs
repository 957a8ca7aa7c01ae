/*
 * Queries payment details from the entity manager and returns them as a list of
 * CollectionReportDto items. A failure yields null data and the manager's message behind a fixed
 * prefix. A success keeps the data but replaces the message with "Transaction Successful.".
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class GetPaymentDetailsQueryHandler : IHandlerWrapper<GetPaymentDetailsQuery, List<CollectionReportDto>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetPaymentDetailsQueryHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<List<CollectionReportDto>>> Handle(GetPaymentDetailsQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.GetPaymentDetails(request, cancellationToken);
            if (!result.Succeeded)
            {
                // Any data the manager returned with a failed result is discarded here.
                return new Response<List<CollectionReportDto>>(null, false, "Transaction Unsuccessful : " + result.Message);
            }

            return new Response<List<CollectionReportDto>>(result.Data, true, "Transaction Successful.");
        }
    }
}
