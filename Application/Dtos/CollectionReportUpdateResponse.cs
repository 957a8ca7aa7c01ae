using System.Collections.Generic;

namespace Application.Dtos
{
    /// <summary>
    /// Per-reference outcomes of a download update.
    /// </summary>
    public class CollectionReportUpdateResponse
    {
        public List<CollectionReportUpdate> CollectionReportUpdate { get; set; }
    }
}
