/*
 * MediatR handler that sends a ModifyPaymentDetailsCommand to the entity manager. It then copies
 * the result's data, success flag and message into a new Response. The mapper is injected but not
 * used.
 */
using System.Threading;
using System.Threading.Tasks;
using Application.Commands;
using Application.Interfaces;
using AutoMapper;
using MediatR;

namespace Application.Handlers.CommandHandlers
{
    public class ModifyPaymentDetailsHandler : Wrappers.IHandlerWrapper<ModifyPaymentDetailsCommand, string>,
        IRequestHandler<ModifyPaymentDetailsCommand, Response<string>>
    {
        private readonly IMapper _mapper;
        private readonly IEntityManager _entityManager;

        public ModifyPaymentDetailsHandler(IEntityManager entityManager, IMapper mapper)
        {
            _mapper = mapper;
            _entityManager = entityManager;
        }

        public async Task<Response<string>> Handle(ModifyPaymentDetailsCommand request, CancellationToken cancellationToken)
        {
            var payment = await _entityManager.ModifyPaymentDetailsAsync(request, cancellationToken);
            return new Response<string>(payment.Data, payment.Succeeded, payment.Message);
        }

         
    }
}
