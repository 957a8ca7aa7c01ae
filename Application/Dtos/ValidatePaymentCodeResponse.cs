namespace Application.Dtos
{
    /// <summary>
    /// Answer of the invoice number validation.
    /// </summary>
    public class ValidatePaymentCodeResponse
    {
        public decimal? AmountPaid { get; set; }
    }
}
