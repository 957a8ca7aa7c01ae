/*
 * Flattens a bank branch together with its bank, including the bank's CBN code, into one record.
 */
using Domain.Entities;

namespace Application.Dtos
{
    public class CollectionBankAndBranchDto 
    {
        public string BranchCode { get; set; }


        public string BranchName { get; set; }

        public string BankCode { get; set; }

        public string BankName { get; set; }

        public string CbnBankCode { get; set; }



    }
}
