/*
 * Runs an assessment-norm-or-credit-note command through the entity manager and turns its outcome
 * into a string response. On success, that response carries the manager's record response object.
 */
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.CommandHandlers
{
    public class AssNormOrCreditNoteHandler : IHandlerWrapper<AssNormOrCreditNoteCommand, string>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public AssNormOrCreditNoteHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(AssNormOrCreditNoteCommand request, CancellationToken cancellationToken)
        {
            // The manager's result has its own shape (IsSuccessful, StatusMessage,
            // RecordResponseObject) rather than being a Response, so the handler has to translate
            // it.
            var refresult = await _entityManager.ProcessAssNormOrCreditNote(request, cancellationToken);
            if (!refresult.IsSuccessful)
            {
                // On failure the data is null and the manager's status text follows a fixed
                // prefix, giving "Transaction Unsuccessful : " followed by that text.
                return new Response<string>(null, false, "Transaction Unsuccessful : " + refresult.StatusMessage);
            }

            return new Response<string>(refresult.RecordResponseObject, true, "Transaction Successful.");
        }
    }
}
