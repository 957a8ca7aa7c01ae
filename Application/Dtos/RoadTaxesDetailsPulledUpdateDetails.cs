namespace Application.Dtos
{
    /// <summary>
    /// The reference of one pulled road-tax line item to mark as downloaded.
    /// </summary>
    public class RoadTaxesDetailsPulledUpdateDetails
    {
        public string ProductTransactionRefNo { get; set; }
    }
}
