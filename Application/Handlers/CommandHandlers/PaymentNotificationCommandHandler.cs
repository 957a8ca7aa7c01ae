/*
 * MediatR handler for a single payment notification. It passes the command as the first argument
 * of ExternalPaymentNotificationAsync and null as the second, which is the reverse of the batch
 * handler. Only the resulting status and message are returned, with no data.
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

namespace Application.Handlers.CommandHandlers
{
    public class PaymentNotificationCommandHandler : Wrappers.IHandlerWrapper<PaymentNotificationCommand, string>,
        IRequestHandler<PaymentNotificationCommand, Response<string>>
    {
        private readonly IEntityManager _entityManager;
 
        public PaymentNotificationCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(PaymentNotificationCommand request, CancellationToken cancellationToken)
        {
             
            var postNotificationResponse = await _entityManager.ExternalPaymentNotificationAsync(request,null, cancellationToken);

            return new Response<string>(null, postNotificationResponse.Status, postNotificationResponse.StatusMessage);
        }

    }
}
