/*
 * Maps a row of Collection.ReversedCollection: a reversed payment with its merchant, provider,
 * channel, payer, revenue, agency, bank, branch and cheque details, plus the reversal and
 * normalisation details.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Copy of a collection report that was reversed, with the reason and time of the reversal.
    /// </summary>
    [Table("ReversedCollection", Schema = "Collection")]
    public class ReversedCollection
    {
        /// <summary>
        /// Identity key generated by the database; a new row keeps zero here until it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [Required]
        public long ReversedCollectionId { get; set; }
        [Required]
        [MaxLength(10)]
        public string MerchantCode { get; set; }
        /// <summary>
        /// ApplicationDbContext makes ColProviderCode the foreign key to CollectionProvider and
        /// ChannelCode the foreign key to CollectionChannel, so each row belongs to the provider
        /// and channel whose codes it holds.
        /// </summary>
        [Required]
        [MaxLength(50)]
        public string ColProviderCode { get; set; }
        [Required]
        [MaxLength(50)]
        public string ChannelCode { get; set; }
        [Required]
        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }
        [Required]
        public DateTime PaymentDate { get; set; }
        [Required]
        public decimal Amount { get; set; }
        /// <summary>
        /// [MaxLength] with no number maps to the largest length the column type allows, unlike the
        /// numbered limits on the other strings.
        /// </summary>
        [MaxLength]
        public string PayerName { get; set; }
        [MaxLength]
        public string PayerID { get; set; }
        [MaxLength(150)]
        public string DepositSlipNumber { get; set; }
        [MaxLength]
        public string TelephoneNumber { get; set; }
        [MaxLength(40)]
        public string PaymentMethodCode { get; set; }
        [MaxLength(40)]
        public string PaymentValueStatusCode { get; set; }
        [MaxLength(40)]
        public string ValueStatus { get; set; }
        /// <summary>
        /// ValueDate may be null, while PaymentDate, CreatedDate and ReversedDate are required.
        /// </summary>
        public DateTime? ValueDate { get; set; }
        [MaxLength(100)]
        public string ReceiptNo { get; set; }
        [MaxLength(100)]
        public string IcmaReceipt { get; set; }
        /// <summary>
        /// RevenueId and AgencyId are required numbers; the codes and names beside them are
        /// optional text.
        /// </summary>
        [Required]
        public long RevenueId { get; set; }
        [MaxLength(50)]
        public string RevenueCode { get; set; }
        [MaxLength]
        public string RevenueName { get; set; }
        [Required]
        public long AgencyId { get; set; }
        [MaxLength(50)]
        public string AgencyCode { get; set; }
        [MaxLength]
        public string AgencyName { get; set; }
        [MaxLength(50)]
        public string BankCode { get; set; }
        [MaxLength]
        public string BankName { get; set; }
        public int? BranchId { get; set; }
        [MaxLength(50)]
        public string BranchCode { get; set; }
        [MaxLength]
        public string BranchName { get; set; }
        [MaxLength(50)]
        public string ChequeNumber { get; set; }
        [MaxLength(50)]
        public string ChequeBankCode { get; set; }
        [MaxLength(500)]
        public string ChequeBankName { get; set; }
        [MaxLength]
        public string PostedBy { get; set; }
        [Required]
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Of the reversal fields, only the flag and ReversedDate are required; ReversalId and
        /// ReversalComment may be left empty.
        /// </summary>
        [Required]
        public bool IsReversed { get; set; }
        [Required]
        public DateTime ReversedDate { get; set; }
        [MaxLength(100)]
        public string ReversalId { get; set; }
        [MaxLength]
        public string ReversalComment { get; set; }
        [MaxLength(50)]
        public string TransactionReference { get; set; }
        /// <summary>
        /// NormalisedBy, NormalisedDate, UserId and PlatformCode are all optional.
        /// </summary>
        [MaxLength(500)]
        public string NormalisedBy { get; set; }
        public DateTime? NormalisedDate { get; set; }
        public int? UserId { get; set; }
        [MaxLength(10)]
        public string PlatformCode { get; set; }
    }
}
