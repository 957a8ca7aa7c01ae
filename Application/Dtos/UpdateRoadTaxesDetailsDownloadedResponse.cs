using System.Collections.Generic;

namespace Application.Dtos
{
    /// <summary>
    /// Per-reference outcomes of a road-tax line-item download update.
    /// </summary>
    public class UpdateRoadTaxesDetailsDownloadedResponse
    {
        public List<RoadTaxesDetailsUpdate> roadTaxesDetailsUpdate { get; set; }
    }
}
