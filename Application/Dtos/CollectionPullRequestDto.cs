/*
 * Request for pulled collections by bank code over a start-to-end date range, and the payer, date
 * and amount returned for each.
 */
using System;

namespace Application.Dtos
{
    public class CollectionPullRequestDto 
    {
       
  

        public string BankCode { get; set; }


        public DateTime StartDate { get; set; }


        public DateTime EndDate { get; set; }

        
    }

    public class PullResponseDto
    {
        public string PayerName { get; set; }


        public DateTime PaymentDate { get; set; }


        public decimal Amount { get; set; }
    }
}
