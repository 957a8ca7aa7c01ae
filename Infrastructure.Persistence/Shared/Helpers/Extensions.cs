using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// String checks and conversions used across the repositories.
    /// </summary>
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNotNullOrEmpty(this string value) => !string.IsNullOrEmpty(value);

        public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

        public static bool IsNotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// Null for an empty or all-space value; otherwise the value as it is.
        /// </summary>
        public static string NullIfEmptyOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value) ? null : value;

        /// <summary>
        /// The words of a name, split on spaces and punctuation.
        /// </summary>
        public static List<string> SplitString(this string value) =>
            (value ?? string.Empty).Split(new[] { ' ', ',', '.', '-', '_', '/', '\t' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

        public static string CapitalizeFirst(this string value) =>
            string.IsNullOrEmpty(value) ? value : char.ToUpperInvariant(value[0]) + value[1..];

        public static string JoinAsString(this IEnumerable<string> values, string separator) => string.Join(separator, values);
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// The items whose key is shared with another item, e.g. both reports that carry the same
        /// receipt number.
        /// </summary>
        public static IEnumerable<T> Duplicates<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) =>
            source.GroupBy(keySelector).Where(g => g.Count() > 1).SelectMany(g => g);

        public static bool ObjectNotNull(this object value) => value != null;

        /// <summary>
        /// The messages of the data annotation rules the object breaks.
        /// </summary>
        public static List<string> ToValidationErrorInfo(this object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results.Select(r => r.ErrorMessage).ToList();
        }
    }

    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception's message followed by those of its inner exceptions.
        /// </summary>
        public static string Output(this Exception exception)
        {
            var output = new StringBuilder(exception.Message);
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
                output.Append(" => ").Append(inner.Message);
            return output.ToString();
        }
    }
}
