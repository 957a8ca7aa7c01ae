/*
 * Maps a row of Collection.PaymentTransaction, keyed by a transaction identifier, that holds the
 * same payer, channel, service and submission fields as PaymentSearch.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// A payer's transaction with the details that identify its payment searches.
    /// </summary>
    [Table("PaymentTransaction", Schema = "Collection")]
    public class PaymentTransaction
    {
        /// <summary>
        /// The key is a string of up to 100 characters with no database generation, so the caller
        /// must set PayTransactionId before adding a row.
        /// </summary>
        [Key]
        [MaxLength(100)]
        public string PayTransactionId { get; set; }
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
