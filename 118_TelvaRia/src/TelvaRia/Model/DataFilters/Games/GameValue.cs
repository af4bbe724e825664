/*
 * Holds one statistic for both teams in a game, plus a margin that the constructor computes once
 * with the supplied subtract function. The object getters return the typed values boxed, for
 * callers that only know IGameValue.
 */
using TelvaRia.Model.Reporting;
using System;

namespace TelvaRia.Model.DataFilters.Games
{
    public abstract class GameValue<T> : IGameValue
    {
        protected GameValue(T targetTeamTotal, T opponentTeamTotal, Func<T, T, T> subtract)
        {
            this.TargetTeamTotal = targetTeamTotal;
            this.OpponentTeamTotal = opponentTeamTotal;
            this.Margin = subtract(targetTeamTotal, opponentTeamTotal);
        }

        public T TargetTeamTotal { get; }

        public T OpponentTeamTotal { get; }

        public T Margin { get; }

        public object GetTargetTeamTotal() => this.TargetTeamTotal;

        public object GetOpponentTeamTotal() => this.OpponentTeamTotal;

        public object GetMargin() => this.Margin;
    }

    public class GameValueInt : GameValue<int>
    {
        public GameValueInt(int team1Total, int team2Total)
            : base(team1Total, team2Total, (v1, v2) => v1 - v2)
        {
        }
    }

    public class GameValueDouble : GameValue<double>
    {
        public GameValueDouble(double team1Total, double team2Total)
            : base(team1Total, team2Total, (v1, v2) => v1 - v2)
        {
        }
    }

    public class GameValuePlayTypeStat : GameValue<PlayTypeStat>
    {
        public GameValuePlayTypeStat(PlayTypeStat team1Stat, PlayTypeStat team2Stat)
            : base(team1Stat, team2Stat, (v1, v2) => v1)
        {
        }
    }

    public class GameValueShotStat : GameValue<ShotStat>
    {
        public GameValueShotStat(ShotStat team1Stat, ShotStat team2Stat)
            : base(team1Stat, team2Stat, (v1, v2) => v1)
        {
        }
    }
}
