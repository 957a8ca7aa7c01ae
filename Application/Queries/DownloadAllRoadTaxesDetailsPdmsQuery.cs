/*
 * Request for a PDMSRoadTaxesDetailsReport, with an IncludeBackLog switch that defaults to false.
 */
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries;

public class DownloadAllRoadTaxesDetailsPdmsQuery: IRequestWrapper<PDMSRoadTaxesDetailsReport>
{
    public bool IncludeBackLog { get; set; }
}
