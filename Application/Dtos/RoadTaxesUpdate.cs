namespace Application.Dtos
{
    /// <summary>
    /// Outcome of marking one road-tax record as downloaded.
    /// </summary>
    public class RoadTaxesUpdate
    {
        public string ReferenceNumber { get; set; }
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
    }
}
