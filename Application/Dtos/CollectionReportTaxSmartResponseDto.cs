/*
 * Wraps a list of tax-smart payment rows with a nullable total count.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class CollectionReportTaxSmartResponseDto
    {
        public long? TotalCount { get; set; }
        public List<CollectionReportTaxSmartDto> CollectionReportDetails { get; set; }
    }
}
