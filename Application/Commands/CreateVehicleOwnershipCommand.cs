/*
 * Carries a list of vehicle ownership requests in one request typed with a
 * CreateVehicleOwnershipResponse list.
 */
using System.Collections.Generic;
using Application.Dtos;
using Application.Wrappers;

namespace Application.Commands
{
    public class CreateVehicleOwnershipCommand : IRequestWrapper<List<CreateVehicleOwnershipResponse>>
    {
        public List<VehicleOwnershipRequest> Request { get; set; }
    }
}
