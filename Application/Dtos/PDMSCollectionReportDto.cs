/*
 * Wraps collection report detail rows with a nullable total count.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class PDMSCollectionReportDto
    {
        public long? TotalCount { get; set; }
        public List<CollectionReportDetails> collectionReportDetails { get; set; }
    }
}
