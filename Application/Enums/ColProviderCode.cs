namespace Application.Enums
{
    /// <summary>
    /// Collection provider categories that payment notifications are routed by.
    /// </summary>
    public enum ColProviderCode
    {
        DMV,
        FRSC
    }
}
