/*
 * Chooses shot-chart behaviour from the current user's default sport. GetSport returns Unsupported
 * when no user profile is present. Create returns a basketball adapter only for Basketball and
 * null for every other sport, so callers must handle a missing adapter.
 */
using Pelberia.Client.Controls.ShotChart.Enums;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;

public class ShotChartAdapterFactory : IShotChartAdapterFactory
{
    private readonly IUserContext _userContext;

    public ShotChartAdapterFactory(IUserContext userContext)
    {
        _userContext = userContext;
    }

    public ShotChartSport GetSport()
    {
        var userProfile = _userContext.Current;

        if (userProfile == null)
        {
            return ShotChartSport.Unsupported;
        }

        return userProfile.DefaultSport.ToShotChartSport();
    }

    public IShotChartAdapter? Create()
    {
        // The sport is read from the user context again on each call, so a changed profile affects
        // adapters created afterwards.
        var sport = GetSport();

        return sport switch
        {
            ShotChartSport.Basketball => new BasketballShotChartAdapter(),
            _ => null,
        };
    }
}
