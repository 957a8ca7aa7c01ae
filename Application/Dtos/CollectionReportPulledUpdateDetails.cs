namespace Application.Dtos
{
    /// <summary>
    /// The reference of one pulled payment to mark as downloaded.
    /// </summary>
    public class CollectionReportPulledUpdateDetails
    {
        public string PaymentRefNumber { get; set; }
    }
}
