/*
 * Records who normalised a report, when, and to what value; the date is nullable, so it can be
 * left unset.
 */
using System;

namespace Application.Dtos
{
    public class CollectionReportNormOutputDto
    {
        public DateTime? DateNormalised { get; set; }
        public string NormalisedBy { get; set; }
        public string NormalisedTo { get; set; }
    }
}
