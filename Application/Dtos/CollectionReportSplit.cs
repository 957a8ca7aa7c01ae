namespace Application.Dtos
{
    /// <summary>
    /// The share of a payment that one collection report keeps after a split.
    /// </summary>
    public class CollectionReportSplit
    {
        public string PaymentRefNumber { get; set; }
        public decimal Amount { get; set; }
    }
}
