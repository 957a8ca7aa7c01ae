/*
 * Vehicle ownership record as pulled for download, with its received time and a PDMS download
 * flag. It comes with a small plate-and-reference pair that identifies records to update.
 */
using System;

namespace Application.Dtos
{
    public class FRSCVehicleOwnershipPulled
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
        public DateTime ReceivedOn { get; set; }
        /// <summary>
        /// Defaults to false, so a record reads as not yet downloaded until this is set.
        /// </summary>
        public bool IsDownloadedToPDMS { get; set; }
    }
    public class FRSCVehicleOwnershipPulledUpdateDetails
    {
        public string PlateNumber { get; set; }
        public string Reference { get; set; }       
    }
}
