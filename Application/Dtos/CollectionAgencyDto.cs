/*
 * Identifies a collection agency by code, numeric id and name.
 */
using Domain.Entities;

namespace Application.Dtos
{
    public class CollectionAgencyDto
    {
        public string AgencyCode { get; set; }

        public int AgencyId { get; set; }

        public string AgencyName { get; set; }




    }
}
