namespace Application.Dtos
{
    /// <summary>
    /// The reference of one pulled road-tax record to mark as downloaded.
    /// </summary>
    public class RoadTaxesPulledUpdateDetails
    {
        public string TransactionRefNo { get; set; }
    }
}
