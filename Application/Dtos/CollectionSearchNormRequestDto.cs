/*
 * Search criteria for normalisation: payer UTIN, payer name and a list of payment references,
 * which stays null unless assigned.
 */
using System.Collections.Generic;

namespace Application.Dtos
{
    public class CollectionSearchNormRequestDto
    {
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public List<string> PaymentReferences { get; set; }
    }
}
