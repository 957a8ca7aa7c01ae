using Application.Enums;

namespace Application.PaymentNotificationResponses
{
    /// <summary>
    /// Adds an error enum and the payment reference to the status entity.
    /// </summary>
    public class ResponseStatusEntity<TPrimary>: GalriNoResponseStatusEntity<TPrimary>
    {
        public ErrorCodeEnum ErrorCodeEnum { get; set; }
        public string PaymentRefNumber { get; set; }

    }

    /// <summary>
    /// Non-generic form whose payload is a string.
    /// </summary>
    public class ResponseStatusEntity: ResponseStatusEntity<string>
    {

    }
}
