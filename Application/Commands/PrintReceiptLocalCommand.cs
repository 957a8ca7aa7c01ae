/*
 * Names a payment by reference and flags whether its receipt is a split one.
 */
using Application.Wrappers;

namespace Application.Commands
{
    public class PrintReceiptLocalCommand : IRequestWrapper<string>
    {
        public string PaymentRefNumber { get; set; }
        public bool IsSplittedReceipt { get; set; }
    }
}
