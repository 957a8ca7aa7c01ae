/*
 * Request keyed by a required customer id; its handler result is a string.
 */
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;

namespace Application.Queries
{
    public class MoveRecordToRoadTaxesTblQuery : IRequestWrapper<string>

    {
        [Required]
        public string CustomerId { get; set; }
    }

}
