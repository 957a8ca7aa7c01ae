/*
 * Collection search criteria made of a date range, a payer name and a set of revenue codes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Application.Dtos
{
    public class CollectionSearchRequest
    {
        [Required]
        public DateTime StartDate { get; set; }
        [Required]
        public DateTime EndDate { get; set; }
        [Required]
        public string PayerName { get; set; }
        /// <summary>
        /// [Required] rejects only null, so an empty set passes; duplicate codes collapse into one
        /// under the default case-sensitive string comparison.
        /// </summary>
        [Required]
        public HashSet<string> RevenueCodes { get; set; }
    }
}
