/*
 * Abstract root of the response hierarchy, holding virtual StatusCode and StatusMessage strings
 * that derived types may override.
 */
namespace Application.PaymentNotificationResponses
{
    public abstract class GalriNoResponseStatusDto:IGalriNoResponseStatusDto
    {
        public virtual string StatusCode { get; set; }
        public virtual string StatusMessage { get; set; }
    }
}
