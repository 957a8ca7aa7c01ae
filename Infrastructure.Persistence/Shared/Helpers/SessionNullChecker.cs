namespace Infrastructure.Shared.Helpers
{
    public static class SessionNullChecker
    {
        /// <summary>
        /// The value's text, or an empty string for null.
        /// </summary>
        public static string ObjectToString(object value) => value?.ToString() ?? string.Empty;
    }
}
