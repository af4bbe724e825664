/*
 * Lets a report counter answer with its per-game or its total form, both held by ReportValueBase,
 * depending on the chosen PossessionOptions.
 */
using System;

namespace TelvaRia.Core.ViewModels.Leaderboards
{

    public class LeaderboardsValue : ReportValueBase<PossessionOptions>
    {
        public LeaderboardsValue(int total, int gamesPlayed) : base(total, gamesPlayed)
        {
        }

        public override double GetValue(PossessionOptions option)
        {
            switch (option)
            {
                case PossessionOptions.PerGamePossessions:
                    return PerGame;
                case PossessionOptions.TotalPossessions:
                    return Total;
            }

            // Any other PossessionOptions value, including one cast from an undefined integer,
            // throws here.
            throw new NotSupportedException("option is not supported.");
        }
    }
}
