using System.Collections.Generic;

namespace Application.Dtos
{
    /// <summary>
    /// One batch of road-tax line items for PDMS, with TotalCount holding the full count.
    /// </summary>
    public class PDMSRoadTaxesDetailsReport
    {
        public long? TotalCount { get; set; }
        public List<RoadTaxesTransactionsDetailDto> roadTaxesTransactionDetails { get; set; }
    }
}
