/*
 * Pairs a revenue code and name with the code and name of an agency, all as settable strings.
 */
using Domain.Entities;

namespace Application.Dtos
{
    public class AgenciesRevenueDto
    {
        public string RevenueCode { get; set; }

        public string RevenueName { get; set; }

        public string AgencyCode { get; set; }

        public string AgencyName { get; set; }




    }
}
