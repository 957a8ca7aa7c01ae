namespace Application.Dtos.Enums
{
    /// <summary>
    /// How a payment notification request arrives.
    /// </summary>
    public enum PaymentNotificationRequestModeEnum
    {
        Bulk
    }
}
