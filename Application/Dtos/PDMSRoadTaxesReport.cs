using System.Collections.Generic;

namespace Application.Dtos
{
    /// <summary>
    /// One batch of road-tax records and their line items for PDMS, with TotalCount holding the full count.
    /// </summary>
    public class PDMSRoadTaxesReport
    {
        public long? TotalCount { get; set; }
        public List<PDMSRoadTaxesDto> roadTaxesDetails { get; set; }
        public List<RoadTaxesTransactionsDetailDto> roadTaxesTransactionDetails { get; set; }
    }
}
