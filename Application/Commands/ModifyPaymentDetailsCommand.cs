/*
 * ModifyPaymentRequestDto's fields plus payer address, agency code and name, revenue name and
 * payment period, as a request typed IRequestWrapper<string>.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class ModifyPaymentDetailsCommand : ModifyPaymentRequestDto, IRequestWrapper<string>
    {
        public string PayerAddress { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueName { get; set; }
        public string PaymentPeriod { get; set; }
    }
}
