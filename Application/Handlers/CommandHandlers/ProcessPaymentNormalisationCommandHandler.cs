/*
 * MediatR handler that runs payment normalisation through the entity manager. Its declared result
 * type nests Response<string> inside Response, yet the outer Data is always null. Only the inner
 * result's success flag and message are passed up.
 */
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
    public class ProcessPaymentNormalisationCommandHandler : Wrappers.IHandlerWrapper<ProcessPaymentNormalisationCommand, Response<string>>,
        IRequestHandler<ProcessPaymentNormalisationCommand, Response<Response<string>>>
    {
        private readonly IEntityManager _entityManager;

        public ProcessPaymentNormalisationCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<Response<string>>> Handle(ProcessPaymentNormalisationCommand request, CancellationToken cancellationToken)
        {
            // Only the request is passed; the cancellation token is not forwarded to
            // ProcessPaymentNormalisation.
            var normalisationResult = await _entityManager.ProcessPaymentNormalisation(request);
            // Both branches build the same response, so the outcome depends only on the copied
            // flag and message.
            if (normalisationResult.Succeeded)
            {
                return new Response<Response<string>>(null, normalisationResult.Succeeded, normalisationResult.Message);
            }
            return new Response<Response<string>>(null, normalisationResult.Succeeded, normalisationResult.Message);
        }
    }
}
