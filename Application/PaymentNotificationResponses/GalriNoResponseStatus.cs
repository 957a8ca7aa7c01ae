/*
 * Abstract base that adds a Status flag and a typed ResponseObject payload to the inherited
 * StatusCode and StatusMessage strings.
 */
namespace Application.PaymentNotificationResponses
{
    public abstract class GalriNoResponseStatus<TPrimary> : GalriNoResponseStatusDto, IGalriNoResponseStatus<TPrimary>
    {
        public virtual bool Status { get; set; }
        public virtual TPrimary ResponseObject { get; set; }
    }
}
