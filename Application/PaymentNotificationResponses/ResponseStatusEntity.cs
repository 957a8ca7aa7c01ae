/*
 * Extends the typed status entity with an error code, a payment reference, a result list and a
 * collection report. The non-generic form fixes the payload type to string and adds a DbResult and
 * a response code.
 */
using Application.Enums;
using Application.Models.Collections;

namespace Application.PaymentNotificationResponses
{
    public class ResponseStatusEntity<TPrimary>: GalriNoResponseStatusEntity<TPrimary>
    {
        public ErrorCodeEnum ErrorCodeEnum { get; set; }
        public string PaymentRefNumber { get; set; }
        public List<TPrimary> EntityResult { get; set; }
        public CollectionReportOutput PaymentNotificationResponse { get; set; }

    }

    public class ResponseStatusEntity: ResponseStatusEntity<string>
    {
        public int DbResult { get; set; }
        public ResponseCodeEnum ResponseStatus { get; set; }

    }
}
