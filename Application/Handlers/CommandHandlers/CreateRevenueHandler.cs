/*
 * Passes a revenue creation command straight to the entity manager and hands back its
 * RevenueResponseDto response as it is, with no mapping or rewrapping.
 */
using Application.Commands;
using Application.Dtos;
using Application.Interfaces;
using Application.Models;
using Application.Wrappers;
using AutoMapper;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Application.Handlers.CommandHandlers
{
    public class CreateRevenueHandler : IHandlerWrapper<CreateRevenueCommand, RevenueResponseDto>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        
        public CreateRevenueHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<RevenueResponseDto>> Handle(CreateRevenueCommand request, CancellationToken cancellationToken)
        {
            // The handler adds no input checks and no message of its own, so callers see exactly
            // the manager's flag, message and data.
            var result = await _entityManager.CreateRevenue(request, cancellationToken);
            return result;
            
        }
    }
}
