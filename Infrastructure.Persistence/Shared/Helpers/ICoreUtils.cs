using System.Collections.Generic;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// Name matching used when payments are normalised.
    /// </summary>
    public interface ICoreUtils
    {
        bool NameComparison(string sourceName, string destinationName, List<string> blackList, int minCharacterLength = 3, int minOccurance = 1);
    }
}
