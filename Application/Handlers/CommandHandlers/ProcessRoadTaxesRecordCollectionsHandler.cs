/*
 * Processes a road-taxes record collection command by handing it straight to the entity manager.
 * The outcome is wrapped as a text response with null data, and the message always names the
 * request's transaction reference.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using AutoMapper;
using MediatR;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;

namespace Application.Handlers.CommandHandlers
{
    /// <summary>
    /// This is the MediatR handler for this command, so sending the command through the mediator
    /// ends here.
    /// </summary>
    public class ProcessRoadTaxesRecordCollectionsHandler : Wrappers.IHandlerWrapper<RoadTaxesRecordCollectionsCommand, string>,
        IRequestHandler<RoadTaxesRecordCollectionsCommand, Response<string>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public ProcessRoadTaxesRecordCollectionsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        /// <summary>
        /// No reference-number check is done here, unlike the registry push handler.
        /// </summary>
        public async Task<Response<string>> Handle(RoadTaxesRecordCollectionsCommand request, CancellationToken cancellationToken)
        {
            // The whole command is forwarded as it arrived; none of its fields are read before
            // this call.
            var roadTaxesRecord = await _entityManager.ProcessRoadTaxesRecordCollections(request, cancellationToken);

            if (roadTaxesRecord.IsSuccessful == false)
            {

                // Both outcomes append the transaction reference, labelled as the customer id, to
                // the entity manager's message.
                return new Response<string>(null, false, $"{roadTaxesRecord.StatusMessage} For Customer Id :- {request.TransactionRefNo}");
            }

            // Success and failure differ only in the flag. For example, a message of "Saved." with
            // reference R1 gives "Saved. For Customer Id :- R1".
            return new Response<string>(null, true, $"{roadTaxesRecord.StatusMessage} For Customer Id :- {request.TransactionRefNo}");
        }
    }
}
