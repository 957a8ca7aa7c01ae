/*
 * Parameterless request for a list of CollectionBankDto.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAllIGRBanksQuery : IRequestWrapper<List<CollectionBankDto>>
    {
        
    }
}
