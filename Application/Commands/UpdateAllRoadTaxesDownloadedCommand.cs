/*
 * Carries a batch of RoadTaxesPulledUpdateDetails in one request typed
 * IRequestWrapper<UpdateRoadTaxesDownloadedResponse>.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class UpdateAllRoadTaxesDownloadedCommand : IRequestWrapper<UpdateRoadTaxesDownloadedResponse>
    {
        public List<RoadTaxesPulledUpdateDetails> collectionReportDetails { get; set; }
    }
}
