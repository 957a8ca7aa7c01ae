/*
 * Two forms of the same date range: the request holds StartDate and EndDate as strings, while the
 * query holds DateTime values and returns FRSCVehicleOwnership entities; an unset DateTime reads
 * as DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using Application.Wrappers;
using System.ComponentModel.DataAnnotations;
using Domain.Entities;

namespace Application.Queries
{
    public class ViewAllFRSCVehicleOwnershipRequest
    {
        [Required]
        public string StartDate { get; set; }
        [Required]
        public string EndDate { get; set; }

    }
    
    public class ViewAllFRSCVehicleOwnershipQuery : IRequestWrapper<List<FRSCVehicleOwnership>>
    {
        [Required]
        public DateTime StartDate { get; set; }
        [Required]
        public DateTime EndDate { get; set; }
    }
}
