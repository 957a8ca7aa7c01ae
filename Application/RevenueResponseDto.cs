/*
 * Plain pair of revenue code and revenue name strings.
 */
namespace Application
{
    public class RevenueResponseDto
    {
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }
}
