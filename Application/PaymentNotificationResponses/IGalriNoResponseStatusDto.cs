namespace Application.PaymentNotificationResponses
{
    /// <summary>
    /// A status code with its message.
    /// </summary>
    public interface IGalriNoResponseStatusDto
    {
        string StatusCode { get; set; }
        string StatusMessage { get; set; }
    }
}
