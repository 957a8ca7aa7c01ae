/*
 * Extends AssNormOrCreditNoteDto with payment date, channel and method code, as a request typed
 * IRequestWrapper<string>.
 */
using System;
using Application.Models.Collections;
using Application.Wrappers;

namespace Application.Commands
{
    public class AssNormOrCreditNoteCommand : AssNormOrCreditNoteDto, IRequestWrapper<string>
    {
        public DateTime? PaymentDate { get; set; }
        public string PaymentChannel { get; set; }
        public string PaymentMethodCode { get; set; }
    }
}
