/*
 * Forwards an automatic collection-update command to the entity manager and returns its response
 * unchanged. This handler adds no messages, checks or status mapping of its own.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using AutoMapper;
using MediatR;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using System.Numerics;
using System;
using Application.Wrappers;

namespace Application.Handlers.CommandHandlers
{
    internal class UpdateCollectionAutomaticCommandHandler : Wrappers.IHandlerWrapper<UpdateCollectionAutomaticCommand, string>,
        IRequestHandler<UpdateCollectionAutomaticCommand, Response<string>>
    {
        /// <summary>
        /// Only the entity manager is injected, since no mapping is done here.
        /// </summary>
        private readonly IEntityManager _entityManager;
        public UpdateCollectionAutomaticCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        /// <summary>
        /// The cancellation token is passed through, so stopping the request depends on the entity
        /// manager honouring it.
        /// </summary>
        public async Task<Response<string>> Handle(UpdateCollectionAutomaticCommand request, CancellationToken cancellationToken)
        {

            // Returns the entity manager's response as it is, with no checks or rewrapping here.
            return await _entityManager.UpdateCollectionAutomaticAsync(request, cancellationToken);
        }
    }
}
