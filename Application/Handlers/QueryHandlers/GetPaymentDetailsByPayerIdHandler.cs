/*
 * Gets the payment details for a payer through the entity manager and rewraps them as a
 * CollectionReportTaxSmartResponseDto response. The manager's data is kept on both outcomes, and
 * only the message is replaced by a fixed success text or a prefixed failure text.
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
    public class GetPaymentDetailsByPayerIdHandler : IHandlerWrapper<GetPaymentDetailsByPayerIdQuery, CollectionReportTaxSmartResponseDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetPaymentDetailsByPayerIdHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<CollectionReportTaxSmartResponseDto>> Handle(GetPaymentDetailsByPayerIdQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.GetAllPaymentDetailsByPayerIdAsync(request, cancellationToken);
            if (!result.Succeeded)
            {
                // On failure the data is kept rather than nulled, and the manager's message is
                // appended to the fixed prefix.
                return new Response<CollectionReportTaxSmartResponseDto>(result.Data, false, "Transaction Unsuccessful : " + result.Message);
            }

            return new Response<CollectionReportTaxSmartResponseDto>(result.Data, true, "Transaction Successful.");
        }
    }
}
