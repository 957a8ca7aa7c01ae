/*
 * Retrieves the PDMS road taxes report from the entity manager and rewraps it. The data is kept on
 * both paths, while the message becomes "Transaction Successful." or "Transaction Unsuccessful : "
 * followed by the manager's message.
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
    public class GetAllRoadTaxesForPdmsHandler : IHandlerWrapper<DownloadAllRoadTaxesPdmsQuery, PDMSRoadTaxesReport>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetAllRoadTaxesForPdmsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<PDMSRoadTaxesReport>> Handle(DownloadAllRoadTaxesPdmsQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.GetAllRoadTaxesForPdmsAsync(request, cancellationToken);
            if (!result.Succeeded)
            {
                // The data is kept even on failure, so callers must check the flag rather than
                // test the data for null.
                return new Response<PDMSRoadTaxesReport>( result.Data, false, "Transaction Unsuccessful : " + result.Message);
            }

            return new Response<PDMSRoadTaxesReport>(result.Data, true, "Transaction Successful.");
        }
    }
}
