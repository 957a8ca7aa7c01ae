/*
 * Internal MediatR handler that forwards a ModifyPaymentCommand to the entity manager and returns
 * its Response unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using Application.Wrappers;
using MediatR;

namespace Application.Handlers.CommandHandlers
{
    internal class ModifyPaymentCommandHandler : Wrappers.IHandlerWrapper<ModifyPaymentCommand, string>,
        IRequestHandler<ModifyPaymentCommand, Response<string>>
    {
        private readonly IEntityManager _entityManager;
        public ModifyPaymentCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }
        public async Task<Response<string>> Handle(ModifyPaymentCommand request, CancellationToken cancellationToken)
        {
            return await _entityManager.ModifyPaymentDetailsAsync(request, cancellationToken);
        }
    }
}
