/*
 * Extends PaymentSplittingResponse with approval details, a payment date and the split shares,
 * typed IRequestWrapper<string>.
 */
using System;
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class PaymentSplittingCommand : PaymentSplittingResponse, IRequestWrapper<string>
    {
        public DateTime? ApprovedOn { get; set; }
        public string ApprovedBy { get; set; }
        /// <summary>
        /// Non-nullable, so an omitted date arrives as DateTime.MinValue.
        /// </summary>
        public DateTime PaymentDate { get; set; }
        public List<CollectionReportSplit> CollectionReportSplit { get; set; }
    }
}
