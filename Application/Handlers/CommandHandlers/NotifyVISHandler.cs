/*
 * MediatR handler that pushes a single road-worthiness record, found by transaction reference, to
 * VIS. It checks the reference, calls PushSingleAutoRegRoadWorthinessToVIS, and turns the outcome
 * into a Response. That Response never carries data, only a success flag and message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Models.RoadTaxesRequests;
using AutoMapper;
using MediatR;

namespace Application.Handlers.CommandHandlers
{
    public class NotifyVISHandler : Wrappers.IHandlerWrapper<NotifyVISCommand, VISResponse>,
        IRequestHandler<NotifyVISCommand, Response<VISResponse>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public NotifyVISHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;

        }

        public async Task<Response<VISResponse>> Handle(NotifyVISCommand request, CancellationToken cancellationToken)
        {

            // Trim makes a reference of only spaces count as empty, so it is rejected before any
            // push is tried.
            if (string.IsNullOrEmpty(request.TransactionRefNo.Trim())) return new Response<VISResponse>(null, false, $"The request does not contain any valid Transaction Ref. No. Kindly contact the Administrator.");


            var roadTaxesRecord = await _entityManager.PushSingleAutoRegRoadWorthinessToVIS(request.TransactionRefNo, cancellationToken);


            if (roadTaxesRecord.IsSuccessful == false)
            {

                // The entity manager's status message is appended to the failure text. For
                // example, a failed push with message "X" yields "Transaction Unsuccessful.
                // Reason: X".
                return new Response<VISResponse>(null, false, $"Transaction Unsuccessful. Reason: {roadTaxesRecord.StatusMessage}");
            }

            return new Response<VISResponse>(null, true, $"Transaction Successful.");
        }
    }
}
