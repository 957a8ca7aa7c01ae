/*
 * Maps the Collection.FRSCVehicleOwnership table for Entity Framework. There is one row per
 * reference, carrying customer contact details, amount, service, plate and vehicle details, a
 * receipt time and a PDMS download flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Domain.Entities
{
    [Table("FRSCVehicleOwnership", Schema = "Collection")]
    public class FRSCVehicleOwnership
    {
        /// <summary>
        /// VehicleOwnershipId is generated by the database but is not the key: rows are identified
        /// by Reference, which callers supply and which must be unique.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long VehicleOwnershipId { get; set; }
        [MaxLength(255)]
        public string CustomerName { get; set; }
        [MaxLength(20)]
        public string CustomerPhoneNumber { get; set; }
        public decimal Amount { get; set; }
        [Key]
        [MaxLength(255)]
        public string Reference { get; set; }
        [MaxLength(255)]
        public string ServiceName { get; set; }
        [MaxLength(50)]
        public string PlateNumber { get; set; }
        [MaxLength(255)]
        public string VehicleMake { get; set; }
        [MaxLength(255)]
        public string VehicleModel { get; set; }
        [MaxLength(255)]
        public string VehicleCategory { get; set; }
        [MaxLength(255)]
        public string VehicleType { get; set; }
        public DateTime ServiceDate { get; set; }
        [MaxLength(255)]
        public string CustomerAddress { get; set; }
        [MaxLength(255)]
        public string Center { get; set; }
        public DateTime ReceivedOn { get; set; }
        /// <summary>
        /// Defaults to false, so a newly received row counts as not yet downloaded until code sets
        /// it.
        /// </summary>
        public bool IsDownloadedToPDMS { get; set; }
    }
}
