/*
 * Carries a batch of FRSCVehicleOwnershipPulledUpdateDetails in one request typed
 * IRequestWrapper<CollectionReportUpdateResponse>.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class DownloadAllFRSCVehicleOwnershipUpdateCommand : IRequestWrapper<CollectionReportUpdateResponse>
    {
        public List<FRSCVehicleOwnershipPulledUpdateDetails> UpdateDetails { get; set; }
    }
}
