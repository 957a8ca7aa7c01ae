/*
 * Parameterless request declared both as a MediatR IRequest of Response<List<AgenciesRevenueDto>>
 * and through IRequestWrapper.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using MediatR;

namespace Application.Queries
{
    public class GetAllAgenciesRevenueQuery : IRequest<Response<List<AgenciesRevenueDto>>>, IRequestWrapper<List<AgenciesRevenueDto>>
    {
    }
}
