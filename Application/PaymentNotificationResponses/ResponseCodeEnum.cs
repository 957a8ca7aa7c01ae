namespace Application.PaymentNotificationResponses
{
    /// <summary>
    /// HTTP-style outcome codes of a payment notification.
    /// </summary>
    public enum ResponseCodeEnum
    {
        Success = 200,
        SuccessCode = 201,
        Conflict = 409
    }
}
