using MediatR;

namespace Application.Wrappers
{
    /// <summary>
    /// A MediatR request whose answer is a Response&lt;T&gt;.
    /// </summary>
    public interface IRequestWrapper<T> : IRequest<Response<T>>
    {
    }
}
