using AutoMapper;

namespace Application.MappingProfiles
{
    /// <summary>
    /// The object maps the repositories use through IMapper.
    /// </summary>
    public class GeneralProfile : Profile
    {
        public GeneralProfile()
        {
        }
    }
}
