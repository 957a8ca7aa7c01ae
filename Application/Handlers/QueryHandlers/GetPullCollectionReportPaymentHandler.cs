/*
 * Builds a CollectionPullRequestDto from a pull query's bank code and date range. It then asks the
 * entity manager for the matching collection report rows and returns that response unchanged.
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class GetPullCollectionReportPaymentHandler : IHandlerWrapper<GetPullCollectionReportQuery, List<PullResponseDto>>
    {
        private readonly IEntityManager _entityManager;
        
        public GetPullCollectionReportPaymentHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<PullResponseDto>>> Handle(GetPullCollectionReportQuery request, CancellationToken cancellationToken)
        {
            // Only BankCode, StartDate and EndDate are copied into the request object; nothing
            // else from the query reaches the manager.
            var collectionpullrequest = new CollectionPullRequestDto
            {
                BankCode = request.BankCode,
                StartDate = request.StartDate,
                EndDate = request.EndDate
            };
            return await _entityManager.PullCollectionReportAsync(collectionpullrequest, cancellationToken);
        }
    }
}
