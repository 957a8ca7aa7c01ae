namespace Application.Dtos
{
    /// <summary>
    /// A revenue with the agency it belongs to.
    /// </summary>
    public class RevenueDetailsDto
    {
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }
}
