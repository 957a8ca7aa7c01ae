/*
 * Wraps pulled vehicle ownership records with a nullable total count.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class FRSCVehicleOwnershipDto
    {
        public long? TotalCount { get; set; }
        public List<FRSCVehicleOwnershipPulled> FRSCVehicleOwnershipPulledDetails { get; set; }
    }
}
