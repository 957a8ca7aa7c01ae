/*
 * Answers a collection search query by handing it, with its cancellation token, to the injected
 * entity manager and rewrapping that result in a new response; the handler holds no state beyond
 * the manager.
 */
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
    /// Passes on the search's success flag; a failed search keeps the entity manager's message.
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
            // The query object itself is the manager's search input.
            var result = await _entityManager.GetCollectionSearch(request, cancellationToken);

            // On success, whatever message the manager set is replaced by the fixed text; the data
            // passes through unchanged even when the search failed.
            return new Response<List<CollectionSearchResponseDto>>(result.Data, result.Succeeded, result.Succeeded ? "Successful." : result.Message);
        }
    }
}
