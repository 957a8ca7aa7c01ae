/*
 * Fetches the payments pulled for an external party from the entity manager and rewraps them as a
 * PaymentsPulledDto response. The data and flag pass through on both paths, while the message
 * becomes a fixed success text or a prefixed failure text.
 */
using Application.Dtos;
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
    public class GetPaymentsForExternalPartyHandler : IHandlerWrapper<GetPaymentsForExternalPartyQuery, PaymentsPulledDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetPaymentsForExternalPartyHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<PaymentsPulledDto>> Handle(GetPaymentsForExternalPartyQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.GetPaymentsForExternalPartyAsync(request, cancellationToken);
            if (!result.Succeeded)
            {
                // The data is kept even on failure, so a non-null payload does not by itself mean
                // the call succeeded.
                return new Response<PaymentsPulledDto>( result.Data, false, "Transaction Unsuccessful : " + result.Message);
            }

            return new Response<PaymentsPulledDto>(result.Data, true, "Transaction Successful.");
        }
    }
}
