/*
 * Wraps one CollectionValidationRequest in a request typed
 * IRequestWrapper<CollectionReportOutput>.
 */
using Application.Models.Collections;
using Application.Wrappers;

namespace Application.Commands
{
    public class PaymentNotificationRestrictionCommand : IRequestWrapper<CollectionReportOutput>
    {
        public CollectionValidationRequest CollectionValidationRequest { get; set; }
    }
}
