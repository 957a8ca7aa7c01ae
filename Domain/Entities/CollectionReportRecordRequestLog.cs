using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// One bulk notification batch, kept so that the same batch is refused when it arrives again.
    /// </summary>
    [Table("CollectionReportRecordRequestLog", Schema = "Collection")]
    public class CollectionReportRecordRequestLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        [MaxLength(10)]
        public string MerchantCode { get; set; }
        [MaxLength(100)]
        public string PaymentRefBatch { get; set; }
        public string PaymentRefNumberAttached { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
