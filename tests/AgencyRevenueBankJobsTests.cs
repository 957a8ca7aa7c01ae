using Application;
using Application.Dtos;
using Xunit;

namespace Tests;

[Collection(ProgramCollection.Name)]
public class AgencyRevenueBankJobsTests
{
    private readonly ProgramFixture _program;

    public AgencyRevenueBankJobsTests(ProgramFixture program) => _program = program;

    [Fact]
    public async Task GetRevenueDetails_answers_the_handlers_failure_for_a_blank_code()
    {
        var response = await _program.PostAsync<RevenueDetailsDto>("GetRevenueDetailsQuery", new { RevenueCode = " " });

        Assert.False(response.Succeeded);
        Assert.Equal("The request does not contain any valid Revenue Code. Kindly check and try again.", response.Message);
    }
}
