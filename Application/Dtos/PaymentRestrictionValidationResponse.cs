using Application.Enums;

namespace Application.Dtos
{
    /// <summary>
    /// Outcome of the restriction checks on one payment.
    /// </summary>
    public class PaymentRestrictionValidationResponse<T>
    {
        public bool Success { get; set; }
        public string StatusCode { get; set; }
        public string Message { get; set; }
        public ErrorCodeEnum ErrorCodeEnum { get; set; }
        public T Data { get; set; }
    }
}
