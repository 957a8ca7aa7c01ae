/*
 * Parameterless request for a list of CollectionBankAndBranchDto.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using MediatR;

namespace Application.Queries
{
    public class GetAllIGRBanksAndBranchesQuery : IRequestWrapper<List<CollectionBankAndBranchDto>>
    {
    }

}
