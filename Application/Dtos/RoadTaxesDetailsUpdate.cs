namespace Application.Dtos
{
    /// <summary>
    /// Outcome of marking one road-tax line item as downloaded.
    /// </summary>
    public class RoadTaxesDetailsUpdate
    {
        public string ReferenceNumber { get; set; }
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
    }
}
