/*
 * Shapes for returning pulled collection records. One is a list with a nullable total. The other
 * reports available and pulled counts separately. Both wrap the same per-payment
 * CollectionReportPulled row, whose dates and amount are nullable so that missing source values
 * stay null.
 */
using System;
using System.Collections.Generic;

namespace Application.Dtos
{
    public class CollectionReportPulledDto
    {
        public long? TotalCount { get; set; }
        public List<CollectionReportPulled> CollectionReportDetails { get; set; }
    }
    public class PaymentsPulledDto
    {
        /// <summary>
        /// Both counts default to 0 rather than null, so a response that is never filled in reports
        /// zero records instead of leaving the counts out.
        /// </summary>
        public long? TotalAvailableRecord { get; set; } = 0;
        public long? TotalPulledRecord { get; set; } = 0;
        public List<CollectionReportPulled> CollectionReportDetails { get; set; }
    }
    
    public class CollectionReportPulled
    {
        public string PaymentRefNumber { get; set; }
        public DateTime? PaymentDate { get; set; }
        public DateTime? NotificationDate { get; set; }
        public decimal? Amount { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string PostedBy { get; set; }
        public string PayerUtin { get; set; }
        public string PaymentMethodName { get; set; }
        public string ChannelOfPayment { get; set; }
    }
}
