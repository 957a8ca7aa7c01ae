/*
 * Reply to a vehicle ownership creation, echoing the reference and plate number with a status.
 */
namespace Application.Dtos
{
    public class CreateVehicleOwnershipResponse
    {
        public string Reference { get; set; }
        public string PlateNumber { get; set; }
        public string StatusMessage { get; set; }
        /// <summary>
        /// Defaults to true, so failure paths must set it to false explicitly.
        /// </summary>
        public bool Status { get; set; } = true;
    }
}
