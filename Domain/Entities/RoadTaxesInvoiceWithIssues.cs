/*
 * Maps the dbo.RoadTaxesInvoiceWithIssues table for Entity Framework. There is one row per
 * transaction reference, holding payer, payment, revenue and agency details, with free text in
 * Issue.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("RoadTaxesInvoiceWithIssues", Schema = "dbo")]
    public class RoadTaxesInvoiceWithIssues
    {
        /// <summary>
        /// Id is generated by the database but the key is TransactionRefNo, so the same transaction
        /// reference can be stored only once.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Key]
        [MaxLength(350)]
        public string TransactionRefNo { get; set; }
        public decimal? Amount { get; set; }
        /// <summary>
        /// Fields marked MaxLength with no number map to the provider's largest length, so their
        /// text has no cap.
        /// </summary>
        [MaxLength]
        public string Name { get; set; }
        [MaxLength]
        public string PayerAddress { get; set; }
        [MaxLength(500)]
        public string PaymentRefNumber { get; set; }
        public DateTime PaymentDate { get; set; }
        [MaxLength(50)]
        public string RevenueCode { get; set; }
        [MaxLength]
        public string RevenueName { get; set; }
        [MaxLength(50)]
        public string AgencyCode { get; set; }
        [MaxLength]
        public string AgencyName { get; set; }
        public DateTime CreatedDate { get; set; }
        [MaxLength]
        public string Issue { get; set; }
    }
}
