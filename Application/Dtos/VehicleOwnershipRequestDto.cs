/*
 * Holds the same fields as VehicleOwnershipRequest plus a received timestamp.
 */
using System;

namespace Application.Dtos
{
    public class VehicleOwnershipRequestDto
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
        /// <summary>
        /// Set to the server's local time when the object is built, unlike the UTC stamp in
        /// CollectionRestrictionValidationLogDto; a deserializer that finds ReceivedOn in the input
        /// overwrites it.
        /// </summary>
        public DateTime ReceivedOn { get; set; } = DateTime.Now;
    }
}
