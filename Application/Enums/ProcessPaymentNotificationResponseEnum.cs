namespace Application.Enums
{
    /// <summary>
    /// Names the common response entry used for payment notification outcomes.
    /// </summary>
    public enum ProcessPaymentNotificationResponseEnum
    {
    }
}
