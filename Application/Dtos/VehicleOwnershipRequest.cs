/*
 * Incoming vehicle ownership details: customer, amount, reference, service, vehicle descriptors,
 * service date and center. It has no received time or download flag; those appear on
 * VehicleOwnershipRequestDto and FRSCVehicleOwnershipPulled.
 */
using System;

namespace Application.Dtos
{
    public class VehicleOwnershipRequest
    {
        public string CustomerName { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public decimal Amount { get; set; }
        public string Reference { get; set; }
        public string ServiceName { get; set; }
        public string PlateNumber { get; set; }
        public string VehicleMake { get; set; }
        public string VehicleModel { get; set; }
        public string VehicleCategory { get; set; }
        public string VehicleType { get; set; }
        public DateTime ServiceDate { get; set; }
        public string CustomerAddress { get; set; }
        public string Center { get; set; }
    }
}
