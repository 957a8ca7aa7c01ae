/*
 * Wraps one CollectionReportsRequest in a single request typed IRequestWrapper<string>.
 */
using Application.Models.Collections;
using Application.Wrappers;

namespace Application.Commands
{
    public class PaymentNotificationCommand : IRequestWrapper<string>
    {
        public CollectionReportsRequest CollectionReportDetails { get; set; }
    }
}
