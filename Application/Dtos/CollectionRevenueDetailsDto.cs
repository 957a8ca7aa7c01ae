namespace Application.Dtos
{
    /// <summary>
    /// A revenue with the validation rules its payments are checked against.
    /// </summary>
    public class CollectionRevenueDetailsDto
    {
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public decimal? MinimunAmount { get; set; }
        public bool ValidationIsOptional { get; set; }
        public bool BillValidationRequired { get; set; }
        public bool PayerValidationRequired { get; set; }
    }
}
