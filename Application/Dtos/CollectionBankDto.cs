/*
 * Names a collection bank by code and name.
 */
using Domain.Entities;

namespace Application.Dtos
{
    public class CollectionBankDto 
    {
        public string BankCode { get; set; }

        public string BankName { get; set; }




    }
}
