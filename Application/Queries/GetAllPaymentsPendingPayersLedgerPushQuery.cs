/*
 * Parameterless request for a list of CollectionReportDto.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAllPaymentsPendingPayersLedgerPushQuery : IRequestWrapper<List<CollectionReportDto>>
    {
    }
}
