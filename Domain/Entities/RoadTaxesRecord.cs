/*
 * Maps the dbo.RoadTaxesRecord table for Entity Framework. Each row holds transaction, payer and
 * vehicle details. It also tracks the split, FRSC update, VIS and NotifyAutoReg steps, each with a
 * flag, an optional time and, for some, a response message.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("RoadTaxesRecord", Schema = "dbo")]
    public class RoadTaxesRecord
    {
        /// <summary>
        /// No Key attribute is set, so Entity Framework's naming convention makes Id the key, and
        /// the database generates it on insert.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required(ErrorMessage ="Id is required")]
        public int Id { get; set; }
        public DateTime? DateCreated { get; set; }
        [MaxLength(350)]
        public string TransactionRefNo { get; set; }
        public decimal? Amount { get; set; }
        [MaxLength]
        public string Name { get; set; }
        [MaxLength]
        public string Address { get; set; }
        [MaxLength(150)]
        public string Phone { get; set; }
        [MaxLength(500)]
        public string TransactionTypeCode { get; set; }
        [MaxLength(500)]
        public string TransactionTypeName { get; set; }
        [MaxLength]
        public string VehicleNo { get; set; }
        [MaxLength]
        public string VehicleType { get; set; }
        [MaxLength]
        public string VehicleMake { get; set; }
        [MaxLength]
        public string VehicleModel { get; set; }
        [MaxLength]
        public string VehicleColor { get; set; }
        [MaxLength]
        public string VehicleEngineNo { get; set; }
        [MaxLength]
        public string VehicleChasisNo { get; set; }
        [MaxLength(50)]
        public string StateRegistered { get; set; }
        [MaxLength(50)]
        public string OwnersStateofResidence { get; set; }
        [MaxLength(150)]
        public string ProcessingPoint { get; set; }
        [MaxLength]
        public string EngineCapacity { get; set; }
        /// <summary>
        /// IssueDate, ExpiryDate and TransDate are stored as text of up to 50 characters, not
        /// DateTime, so any date parsing or comparison is left to the code that reads them.
        /// </summary>
        [MaxLength(50)]
        public string IssueDate { get; set; }
        [MaxLength(50)]
        public string ExpiryDate { get; set; }
        [MaxLength(50)]
        public string TransDate { get; set; }
        [MaxLength(500)]
        public string RevenueCode { get; set; }
        [MaxLength(500)]
        public string RevenueName { get; set; }
        [MaxLength(500)]
        public string AgencyCode { get; set; }
        [MaxLength(500)]
        public string AgencyName { get; set; }
        [MaxLength(500)]
        public string PaymentRefNumber { get; set; }
        /// <summary>
        /// IsSplited and UpdateFRSC are nullable, so unlike the plain bool flags below they can be
        /// null as well as true or false.
        /// </summary>
        public bool? IsSplited { get; set; }
        public DateTime? DateSplited { get; set; }
        public bool? UpdateFRSC { get; set; }
        /// <summary>
        /// Marked required with a custom message, so validation rejects a null or empty value and
        /// reports that text. There is no length cap.
        /// </summary>
        [MaxLength]
        [Required(ErrorMessage = "Unique Reference is required")]
        public string UniqueReference { get; set; }
        /// <summary>
        /// IsSentToVIS, VISResponseStatus, NotifyAutoReg and IsDownloadedToPDMS default to false,
        /// so a new record reads as not yet sent, notified or downloaded.
        /// </summary>
        [Required]
        public bool IsSentToVIS { get; set; }
        public DateTime? SentToVISOn { get; set; }
        [MaxLength(100)]
        public string VISResponseMsg { get; set; }
        public bool VISResponseStatus { get; set; }
        public DateTime? DateUpdatedFRSC { get; set; }
        [Required]
        public bool NotifyAutoReg { get; set; }
        public DateTime? NotifyAutoRegOn { get; set; }
        [MaxLength(100)]
        public string NotifyAutoRegMsg { get; set; }

        public bool IsDownloadedToPDMS { get; set; }
    }
}
