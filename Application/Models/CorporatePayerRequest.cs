/*
 * Input data describing a corporate payer: company details, the ids of the operating state and
 * LGA, a contact person and identifier strings.
 */
using System;

namespace Application.Models
{
    public class CorporatePayerRequest
    {
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string CACRegNumber { get; set; }
        public string ChannelCode { get; set; }
        /// <summary>
        /// Nullable, so a request may leave out the CAC registration date; the int ids below read
        /// as 0 when not supplied.
        /// </summary>
        public DateTime? CACRegDate { get; set; }
        public int OperationalStateId { get; set; }
        public int OperationalLgaId { get; set; }
        public string ContactName { get; set; }
        public string ContactPhoneNo { get; set; }
        public string ContactEmail { get; set; }
        public string Designation { get; set; }
        public string JTBTIN { get; set; }
        public string PlatFormCode { get; set; }
        public string NIN { get; set; }
    }
}
