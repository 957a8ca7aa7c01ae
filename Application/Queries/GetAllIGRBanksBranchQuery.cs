/*
 * Request for a CollectionBankBranchDto list, keyed by a BankCode that carries Required.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class GetAllIGRBanksBranchQuery : IRequestWrapper<List<CollectionBankBranchDto>>
    {
        [Required] public string BankCode { get; set; }
    }
}
