/*
 * Forwards a collection search query to the entity manager and returns its list of
 * CollectionReportNormDto results without checks or rewording.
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
    /// With no access modifier this top-level class is internal, so only code in the same assembly
    /// can name it directly.
    /// </summary>
    class GetCollectionSearchNormHandler : IHandlerWrapper<GetCollectionSearchNormQuery, List<CollectionReportNormDto>>
    {
        private readonly IEntityManager _entityManager;

        public GetCollectionSearchNormHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<CollectionReportNormDto>>> Handle(GetCollectionSearchNormQuery request, CancellationToken cancellationToken)
        {
            return await _entityManager.GetCollectionSearchNorm(request, cancellationToken);
        }
    }
}
