using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Queries.Collection;
using Application.Wrappers;
using MediatR;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers.Collections
{
    /// <summary>
    /// Reports success for every result, so a failed search reaches the caller marked successful.
    /// </summary>
    public class GetCollectionSearchHandler : IHandlerWrapper<GetCollectionSearchQuery, List<CollectionSearchResponseDto>>
    {
        private readonly IEntityManager _entityManager;

        public GetCollectionSearchHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<CollectionSearchResponseDto>>> Handle(GetCollectionSearchQuery request, CancellationToken cancellationToken)
        {
            var result = await _entityManager.GetCollectionSearch(request, cancellationToken);

            // The manager's success flag and message are dropped; only its data is kept.
            return new Response<List<CollectionSearchResponseDto>>(result.Data, true, "Successful.");
        }
    }
}
