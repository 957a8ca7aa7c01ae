/*
 * Forwards an agency creation command to the entity manager and returns its response unchanged, so
 * the success flag, the message and the data all come from the manager.
 */
using Application.Commands;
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
    public class CreateAgencyHandler : IHandlerWrapper<CreateAgencyCommand, string>
    {
        private readonly IEntityManager _entityManager;
        private readonly IMapper _mapper;
        
        public CreateAgencyHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(CreateAgencyCommand request, CancellationToken cancellationToken)
        {
            // The handler checks nothing on the command before this call.
            var result = await _entityManager.CreateAgency(request, cancellationToken);
            return result;
            
        }
    }
}
