namespace Application.Dtos
{
    /// <summary>
    /// One line of a normalised payment's breakdown.
    /// </summary>
    public class NormalizedPaymentDetailsResponse
    {

    }
}
