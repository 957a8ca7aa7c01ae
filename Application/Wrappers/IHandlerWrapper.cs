using MediatR;

namespace Application.Wrappers
{
    /// <summary>
    /// The handler of an IRequestWrapper&lt;T&gt;.
    /// </summary>
    public interface IHandlerWrapper<TRequest, T> : IRequestHandler<TRequest, Response<T>>
        where TRequest : IRequestWrapper<T>
    {
    }
}
