/*
 * Gives ModifyPaymentRequestDto's fields request form, typed IRequestWrapper<string>, adding
 * nothing.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class ModifyPaymentCommand : ModifyPaymentRequestDto, IRequestWrapper<string>
    {
    }
}
