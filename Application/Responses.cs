/*
 * Factory shortcuts for Responses<TData>: Failure pairs an Error with a default value, and Ok
 * pairs a value (default if omitted) with a null Error.
 */
namespace Application
{
    public static class Responses
    {
        public static Responses<TData> Failure<TData>(Error error)
        {
            return new Responses<TData>(false, default, error);
        }
        public static Responses<TData> Ok<TData>(TData value = default)
        {
            return new Responses<TData>(true, value, null);
        }
    }
}
