using Infrastructure.Persistence.Extention;
using Xunit;

namespace Tests;

/// <summary>
/// The payer-name match that decides whether a payment may be normalised to a payer.
/// </summary>
public class NameComparisonTests
{
    [Fact]
    public void Names_match_on_a_shared_word_once_blacklisted_and_short_words_are_dropped()
    {
        var utils = new CoreUtils();
        var blacklist = new List<string> { "LIMITED", "MR" };

        Assert.True(utils.NameComparison("Mr Adewale Johnson", "JOHNSON OLU", blacklist, 3, 1));
        Assert.False(utils.NameComparison("Acme Limited", "Zenith Limited", blacklist, 3, 1));
        Assert.False(utils.NameComparison("Al Bo", "Al Li", blacklist, 3, 1));
        Assert.Throws<ArgumentNullException>(() => utils.NameComparison("Mr", "Johnson", blacklist, 3, 1));
    }
}
