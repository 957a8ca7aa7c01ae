/*
 * Wraps one CollectionReportInput in a request typed IRequestWrapper<CollectionReportOutput>.
 */
using Application.Models.Collections;
using Application.Wrappers;

namespace Application.Commands
{
    public class ExternalPaymentNotificationCommand : IRequestWrapper<CollectionReportOutput>
    {
        public CollectionReportInput CollectionReportInputDetails { get; set; }
    }
}
