using System;

namespace Application.Dtos
{
    /// <summary>
    /// Road-tax line item built from an AutoReg invoice.
    /// </summary>
    public class RoadTaxesTransactionDetailsDto
    {
        public string TransactionRefNo { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public double Amount { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
