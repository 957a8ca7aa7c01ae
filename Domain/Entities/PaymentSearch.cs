/*
 * Maps a row of Collection.PaymentSearch that ties a payment reference to the payer, channel,
 * service and submission details of a transaction, all held as strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// A payment reference found for a payer's transaction details.
    /// </summary>
    [Table("PaymentSearch", Schema = "Collection")]
    public class PaymentSearch
    {
        /// <summary>
        /// The long key is generated by the database on insert, so a new row keeps Id at zero until
        /// it is saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        /// <summary>
        /// PaymentReference is limited to 100 characters; the other string columns carry no length
        /// attribute.
        /// </summary>
        [MaxLength(100)]
        public string PaymentReference { get; set; }
        public string PayerCode { get; set; }
        public string ChannelCode { get; set; }
        public string PayerId { get; set; }
        public string PayerTransactionId { get; set; }
        public string PayerTransactionRef { get; set; }
        public string PhoneNumber { get; set; }
        public string ServiceCode { get; set; }
        public string ServiceIdType { get; set; }
        public string ServiceType { get; set; }
        public string SubmissionChannelCode { get; set; }
        public string SubmissionUserRef { get; set; }
    }
}
