/*
 * Names one payment by reference in a request typed IRequestWrapper<string>.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class PushedToPayersLedgerStatusCommand : IRequestWrapper<string>
    {
        public string PaymentRefNumber { get; set; }
    }
}
