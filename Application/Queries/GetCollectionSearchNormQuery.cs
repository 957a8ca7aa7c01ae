/*
 * Reuses the fields of CollectionSearchNormRequestDto as the request for a CollectionReportNormDto
 * list.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using MediatR;

namespace Application.Queries
{
    public class GetCollectionSearchNormQuery :CollectionSearchNormRequestDto, IRequestWrapper<List<CollectionReportNormDto>>

    {
    }
}
