/*
 * Carries a batch of CollectionReportPulledUpdateDetails in one request, typed
 * IRequestWrapper<CollectionReportUpdateResponse> so outcomes come back per reference.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class DownloadAllPaymentsUpdateCommand : IRequestWrapper<CollectionReportUpdateResponse>
    {
        public List<CollectionReportPulledUpdateDetails> collectionReportUpdateDetails { get; set; }
    }
}
