/*
 * Asks the entity manager for the total payments remitted, filtered by tax agent UTIN, tax year
 * and payer type, and returns its CollectionReportDto list response unchanged.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using MediatR;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    /// <summary>
    /// With no access modifier this class is internal to its assembly.
    /// </summary>
    class GetTotalPaymentQueryHandler : IHandlerWrapper<GetTotalPaymentQuery, List<CollectionReportDto>>
    {
        private readonly IEntityManager _entityManager;

        public GetTotalPaymentQueryHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<CollectionReportDto>>> Handle(GetTotalPaymentQuery request, CancellationToken cancellationToken)
        {
            // The query's three fields are unpacked into separate arguments, and no check is made
            // on any of them first.
            var refresult = await _entityManager.GetTotalPaymentRemittedAsync(request.TaxAgentUtin, request.TaxYear, request.PayerType, cancellationToken);
            
            return refresult;
        }
    }

}
