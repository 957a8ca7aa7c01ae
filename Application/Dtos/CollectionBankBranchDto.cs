/*
 * Names a single bank branch by code and name.
 */
using Domain.Entities;

namespace Application.Dtos
{
    public class CollectionBankBranchDto 
    {
        public string BranchCode { get; set; }

        public string BranchName { get; set; }




    }
}
