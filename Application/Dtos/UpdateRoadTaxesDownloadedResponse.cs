using System.Collections.Generic;

namespace Application.Dtos
{
    /// <summary>
    /// Per-reference outcomes of a road-tax download update.
    /// </summary>
    public class UpdateRoadTaxesDownloadedResponse
    {
        public List<RoadTaxesUpdate> roadTaxesUpdate { get; set; }
    }
}
