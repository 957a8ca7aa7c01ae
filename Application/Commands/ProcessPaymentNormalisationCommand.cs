/*
 * Wraps one CollectionNormaliseRequestDto; its type argument is itself Response<string>, not
 * string.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class ProcessPaymentNormalisationCommand : IRequestWrapper<Response<string>>
    {
        public CollectionNormaliseRequestDto Request { get; set; }
    }
}
