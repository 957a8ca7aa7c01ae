/*
 * Request for a PullResponseDto list by bank code and DateTime range; nothing is marked required,
 * so unset dates read as DateTime.MinValue.
 */
using System;
using Application.Dtos;
using MediatR;
using System.Collections.Generic;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetPullCollectionReportQuery : IRequestWrapper<List<PullResponseDto>>
    {
        public string BankCode { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
