/*
 * Immutable outcome holder: value, success flag and error are set once in the constructor and
 * exposed through getter-only properties.
 */
namespace Application
{
    public class Responses<TData>
    {
        public Responses(bool succeed, TData value, Error error)
        {
            Value = value;
            Error = error;
            Succeed = succeed;
        }
        public TData Value { get; }

        public bool Succeed { get; }

        public Error Error { get; }
    }
}
