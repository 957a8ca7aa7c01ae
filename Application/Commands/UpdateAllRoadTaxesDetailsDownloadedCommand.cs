/*
 * Carries a batch of RoadTaxesDetailsPulledUpdateDetails in one request typed
 * IRequestWrapper<UpdateRoadTaxesDetailsDownloadedResponse>.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class UpdateAllRoadTaxesDetailsDownloadedCommand : IRequestWrapper<UpdateRoadTaxesDetailsDownloadedResponse>
    {
        public List<RoadTaxesDetailsPulledUpdateDetails> collectionReportDetails { get; set; }
    }
}
