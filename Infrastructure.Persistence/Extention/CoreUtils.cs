/*
 * Tests whether two names share enough tokens: names are split with SplitString or given as lists,
 * tokens shorter than a minimum length are dropped, and the rest are intersected ignoring case.
 * The blacklist overloads first remove excluded tokens and then pass the rest to the list
 * overload, so its empty-input and threshold rules apply to them too.
 */
using System.Diagnostics.CodeAnalysis;
using Infrastructure.Shared.Helpers;
namespace Infrastructure.Persistence.Extention
    {
    public class CoreUtils: ICoreUtils
        {

        /// <summary>
        /// A marker attribute with no members, usable on fields, parameters, properties, delegates
        /// and methods, and inherited.
        /// </summary>
        [AttributeUsage(
AttributeTargets.Field
          | AttributeTargets.Parameter
          | AttributeTargets.Property
          | AttributeTargets.Delegate
          | AttributeTargets.Method
          , Inherited = true)]
        internal sealed class NotNullAttribute : Attribute
            {
            public NotNullAttribute() { }
        }

        public bool NameComparisonWithParams(string sourceName, string destinationName)
            {
            if (string.IsNullOrWhiteSpace(sourceName))
                throw new ArgumentNullException(nameof(sourceName));

            if (string.IsNullOrWhiteSpace(destinationName))
                throw new ArgumentNullException(nameof(destinationName));
            // Only tokens longer than two characters are kept, so this gives the same result as
            // NameComparison with its defaults: one shared token of three or more characters is
            // enough.
            var source = sourceName.SplitString().Where(x => x.Length > 2);

            var destination = destinationName.SplitString().Where(x => x.Length > 2);

            return source.Intersect(destination, StringComparer.InvariantCultureIgnoreCase).Any();

            }

        public bool NameComparison(string sourceName, string destinationName, int minCharacterLength = 3, int minOccurance = 1)
            {
            if (string.IsNullOrWhiteSpace(sourceName))
                throw new ArgumentNullException(nameof(sourceName));

            if (string.IsNullOrWhiteSpace(destinationName))
                throw new ArgumentNullException(nameof(destinationName));

            var source = sourceName.SplitString()
                                                            .Where(x => x.Length >= minCharacterLength);

            var destination = destinationName.SplitString().Where(x => x.Length >= minCharacterLength);

            var matchedTokens = source.Intersect(destination, StringComparer.InvariantCultureIgnoreCase)
                                      .ToList();
            // Intersect yields distinct tokens, so a word repeated on both sides counts once
            // toward minOccurance, and the result is true only when the number of distinct shared
            // tokens reaches minOccurance.
            return matchedTokens.Any() && !(matchedTokens.Count < minOccurance);
            }

        public bool NameComparison(List<string> source, List<string> destination, int minCharacterLength = 3, int minOccurance = 1)
        {
            // All is true for an empty list too, so an empty list throws here, as does a list that
            // holds only null or empty strings.
            if (source.All(string.IsNullOrEmpty))
                throw new ArgumentNullException(nameof(source));

            if (destination.All(string.IsNullOrEmpty))
                throw new ArgumentNullException(nameof(destination));

            var firstNames = source
                                    .Where(x => x.Length >= minCharacterLength);

            var lastNames = destination
                                       .Where(x => x.Length >= minCharacterLength);

            var matchedTokens = firstNames.Intersect(lastNames, StringComparer.InvariantCultureIgnoreCase)
                                          .ToList();
            // With minCharacterLength 3, ["Ali", "Khan", "Ahmed"] against ["ahmed", "ali"] shares
            // Ali and Ahmed, so the result is true for minOccurance 2 and false for 3.
            return matchedTokens.Any() && !(matchedTokens.Count < minOccurance);
        }


        public bool NameComparison(string sourceName, string destinationName, List<string> blackList, int minCharacterLength = 3, int minOccurance = 1)
            {
            var bList = blackList.Select(a => a.ToLower());
            // Blacklist entries and tokens are both lower-cased before the check, so exclusion
            // ignores case; if every token is excluded, the list overload receives an empty list
            // and throws ArgumentNullException.
            var firstNames = sourceName.SplitString().Where(x => !bList.Contains(x.ToLower()))
                                                           .ToList();

            var lastNames = destinationName.SplitString().Where(x => !bList.Contains(x.ToLower())).ToList();

            return NameComparison(firstNames, lastNames, minCharacterLength, minOccurance);
            }

        public bool NameComparison(List<string> source, List<string> destination, List<string> blackList, int minCharacterLength = 3, int minOccurance = 1)
        {
            var bList = blackList.Select(a => a.ToLower());
            var srcList = source.Where(x => !bList.Contains(x.ToLower())).ToList();

            var destList = destination.Where(x => !bList.Contains(x.ToLower())).ToList();

            return NameComparison(srcList, destList, minCharacterLength, minOccurance);
        }
        }
    }
