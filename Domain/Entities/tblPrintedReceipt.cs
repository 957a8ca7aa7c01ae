/*
 * Maps one row of the printed receipts table: a receipt number, payment reference and control
 * number, with print and upload details.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("tblPrintedReceipts", Schema = "dbo")]
    public class tblPrintedReceipt
    {
        /// <summary>
        /// The database generates SN on insert, so new rows should not set it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int SN { get; set; }

        [MaxLength(50)]
        public string ReceiptNumber { get; set; }

        [MaxLength(50)]
        public string PaymentRefNumber { get; set; }

        [MaxLength(50)]
        public string ControlNumber { get; set; }

        [MaxLength(50)]
        public string PrintedBy { get; set; }
        /// <summary>
        /// All three dates are nullable, so a row may lack any of them.
        /// </summary>
        public Nullable<DateTime> PrintedDate { get; set; }
        public Nullable<DateTime> DateUploaded { get; set; }
        public Nullable<DateTime> DateUpdated { get; set; }
        /// <summary>
        /// This is not nullable, so reprinting is refused unless a row explicitly sets it to true.
        /// </summary>
        public bool AllowReprint { get; set; }
    }
}
