/*
 * Parameterless request for a CollectionBankDto list; it has the same result type as
 * GetAllIGRBanksQuery.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Queries
{
    public class GetAllIGRBanksForInterUseQuery : IRequestWrapper<List<CollectionBankDto>>
    {
        
    }
}
