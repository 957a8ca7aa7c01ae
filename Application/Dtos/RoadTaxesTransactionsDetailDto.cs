using System;

namespace Application.Dtos
{
    /// <summary>
    /// Road-tax line item as stored and downloaded.
    /// </summary>
    public class RoadTaxesTransactionsDetailDto
    {
        public string TransactionRefNo { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public double Amount { get; set; }
        public string ProductPaymentRefNumber { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
