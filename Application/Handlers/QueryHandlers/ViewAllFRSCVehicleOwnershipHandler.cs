/*
 * Lists FRSC vehicle ownership records from the entity manager. A failure gives null data and the
 * manager's message behind a fixed prefix. A success keeps the list but reports "Transaction
 * Successful.".
 */
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Queries;
using Application.Wrappers;
using AutoMapper;
using Domain.Entities;
using MediatR;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.QueryHandlers
{
    public class ViewAllFRSCVehicleOwnershipHandler : IHandlerWrapper<ViewAllFRSCVehicleOwnershipQuery, List<FRSCVehicleOwnership>>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;

        public ViewAllFRSCVehicleOwnershipHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<List<FRSCVehicleOwnership>>> Handle(ViewAllFRSCVehicleOwnershipQuery request, CancellationToken cancellationToken)
        {           
            // The whole query is handed over, with no checks made on it in this handler.
            var result = await _entityManager.ViewAllFRSCVehicleOwnershipDetails(request, cancellationToken);
            if (!result.Succeeded)
            {
                // Any data the manager returned with a failed result is discarded.
                return new Response<List<FRSCVehicleOwnership>>(null, false, "Transaction Unsuccessful : " + result.Message);
            }

            return new Response<List<FRSCVehicleOwnership>>(result.Data, true, "Transaction Successful.");
        }
    }
}
