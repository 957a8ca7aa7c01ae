namespace Application.Dtos
{
    /// <summary>
    /// Request to validate an invoice number with the vehicle information system.
    /// </summary>
    public class ValidateInvoiceNoDto
    {
        public string InvoiceNo { get; set; }
        public string IsVerificationPurpose { get; set; }
    }
}
