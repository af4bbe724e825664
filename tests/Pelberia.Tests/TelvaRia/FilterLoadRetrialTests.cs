/*
 * Checks that GetLeaguesWithRetry tries again after an HttpRequestException. The provider is a
 * DispatchProxy that counts calls: its first Failures calls return a faulted task and later calls
 * return one league. Two failures end in success on the third call. Three failures end in
 * AttemptsExhaustedException, which holds all three errors.
 */
using System.Reflection;
using TelvaRia.Core.Utilities;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using TelvaRia.Model.Utilities;

namespace Pelberia.Tests.TelvaRia;

// The team filter's lists are loaded again after a failed call; after the third failure the
// filter gets the attempts' errors together.
public class FilterLoadRetrialTests
{
    public class FailingLeagues : DispatchProxy
    {
        public int Failures;
        public int Calls;

        /// <summary>
        /// Every IDataProvider method lands here, whatever targetMethod is, and each gets a league
        /// task back, so only league calls suit this proxy.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            Calls++;
            if (Calls <= Failures)
                return Task.FromException<IEnumerable<League>>(new HttpRequestException("offline"));
            return Task.FromResult<IEnumerable<League>>(new[] { new League("1", "NBA", "NBA") });
        }
    }

    private static (IDataProvider, FailingLeagues) Provider(int failures)
    {
        var provider = DispatchProxy.Create<IDataProvider, FailingLeagues>();
        // DispatchProxy.Create returns an instance of FailingLeagues itself, so this cast reaches
        // the counters.
        var state = (FailingLeagues)(object)provider;
        state.Failures = failures;
        return (provider, state);
    }

    [Fact]
    public async Task LeaguesLoadAgainAfterAFailureAndGiveUpAfterThree()
    {
        var (provider, state) = Provider(2);
        Assert.Single(await provider.GetLeaguesWithRetry());
        Assert.Equal(3, state.Calls);

        (provider, state) = Provider(3);
        var error = await Assert.ThrowsAsync<AttemptsExhaustedException>(() => provider.GetLeaguesWithRetry());
        Assert.Equal(3, error.AttemptsCount);
        Assert.Equal(3, error.InnerExceptions.Count);
    }
}
