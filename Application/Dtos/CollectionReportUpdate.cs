namespace Application.Dtos
{
    /// <summary>
    /// Outcome of marking one payment as downloaded.
    /// </summary>
    public class CollectionReportUpdate
    {
        public string ReferenceNumber { get; set; }
        public int StatusId { get; set; }
        public string StatusMessage { get; set; }
    }
}
