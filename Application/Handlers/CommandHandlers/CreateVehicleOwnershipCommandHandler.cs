/*
 * Sends a vehicle proof-of-ownership creation command to the entity manager. The outcome is
 * repackaged as a response holding a list of CreateVehicleOwnershipResponse items.
 */
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using AutoMapper;
using Domain.Entities;
using MediatR;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.CommandHandlers
{
    public class CreateVehicleOwnershipCommandHandler : IHandlerWrapper<CreateVehicleOwnershipCommand, List<CreateVehicleOwnershipResponse>>
    {
        private readonly IEntityManager _entityManager;

        public CreateVehicleOwnershipCommandHandler(IEntityManager entityManager)
        {
            _entityManager = entityManager;
        }

        public async Task<Response<List<CreateVehicleOwnershipResponse>>> Handle(CreateVehicleOwnershipCommand request, CancellationToken cancellationToken)
        {
            // Data, Succeeded and Message are copied one by one into a new Response. A failed
            // result therefore keeps whatever data and message the manager supplied rather than
            // getting a fixed text.
            var result = await _entityManager.CreateVehicleProofOfOwnership(request, cancellationToken);
            return new Response<List<CreateVehicleOwnershipResponse>>(result.Data, result.Succeeded, result.Message);

        }
    }
}
