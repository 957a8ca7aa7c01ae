namespace Application.PaymentNotificationResponses
{
    /// <summary>
    /// A status with a success flag and a typed payload.
    /// </summary>
    public interface IGalriNoResponseStatus<TPrimary> : IGalriNoResponseStatusDto
    {
        bool Status { get; set; }
        TPrimary ResponseObject { get; set; }
    }
}
