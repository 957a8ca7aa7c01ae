/*
 * Retrieves the PDMS road taxes details report from the entity manager and rewraps it, keeping the
 * manager's data and flag. The manager's message is replaced by fixed success or failure texts,
 * with the failure text still quoting the manager's message.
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
    public class GetAllRoadTaxesDetailsForPdmsHandler : IHandlerWrapper<DownloadAllRoadTaxesDetailsPdmsQuery, PDMSRoadTaxesDetailsReport>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public GetAllRoadTaxesDetailsForPdmsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<PDMSRoadTaxesDetailsReport>> Handle(DownloadAllRoadTaxesDetailsPdmsQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.GetAllRoadTaxesDetailsForPdmsAsync(request, cancellationToken);
            if (!result.Succeeded)
            {
                // Unlike handlers here that null the data on failure, this branch passes
                // result.Data through, so a caller may get whatever data the manager returned
                // alongside a false flag.
                return new Response<PDMSRoadTaxesDetailsReport>( result.Data, false, "Transaction Unsuccessful : " + result.Message);
            }

            return new Response<PDMSRoadTaxesDetailsReport>(result.Data, true, "Transaction Successful.");
        }
    }
}
