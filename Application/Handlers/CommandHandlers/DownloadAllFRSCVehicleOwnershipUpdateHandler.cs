/*
 * Marks FRSC vehicle ownership records as downloaded by passing the command's update details to
 * the entity manager, after first rejecting requests that carry no details. The manager's data,
 * flag and message are then copied unchanged into the returned response.
 */
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using Domain.Entities;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.CommandHandlers
{
    public class DownloadAllFRSCVehicleOwnershipUpdateHandler : IHandlerWrapper<DownloadAllFRSCVehicleOwnershipUpdateCommand, CollectionReportUpdateResponse>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public DownloadAllFRSCVehicleOwnershipUpdateHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<CollectionReportUpdateResponse>> Handle(DownloadAllFRSCVehicleOwnershipUpdateCommand request, CancellationToken cancellationToken)
        {
            // A null list and an empty list are both rejected here, and in either case the manager
            // is never called. A Count cannot be negative, so "<= 0" only catches zero.
            if (request.UpdateDetails == null || request.UpdateDetails.Count <= 0)
                return new Response<CollectionReportUpdateResponse>(null, false, "The request does not contain any valid Reference No. Kindly contact the Administrator.");

            var result = await _entityManager.UpdateAllFRSCVehicleOwnershipDownloaded(request, cancellationToken);
            return new Response<CollectionReportUpdateResponse>(result.Data, result.Succeeded, result.Message);

        }
    }
}
