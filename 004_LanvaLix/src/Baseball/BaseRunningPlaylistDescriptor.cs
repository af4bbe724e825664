/*
 * Extends the base-running key with a statistic and an expression, and turns all thirteen values
 * into text. One constructor builds a descriptor from a plain BaseRunningId; the other builds one
 * from an existing descriptor and swaps in a new statistic.
 */
using System;

namespace LanvaLix.Baseball
{
    public class BaseRunningPlaylistDescriptor : BaseRunningId
    {
        /// <summary>
        /// Leaves every key field at zero and statistic and expression at their defaults, so
        /// properties must be assigned afterwards.
        /// </summary>
        public BaseRunningPlaylistDescriptor()
        {
        }

        public BaseRunningStatistic statistic { get; set; }

        public String expression { get; set; }

        /// <summary>
        /// Copies the eleven key fields one by one, and a null other throws NullReferenceException
        /// on the first read. A field added to BaseRunningId is not carried over unless it is also
        /// listed here and in the other copy constructor.
        /// </summary>
        public BaseRunningPlaylistDescriptor(BaseRunningId other, BaseRunningStatistic statistic, String expression)
        {
            Idd = other.Idd;
            Leagueid = other.Leagueid;
            Seasonid = other.Seasonid;
            Competitionid = other.Competitionid;
            Teamid = other.Teamid;
            Gameid = other.Gameid;
            Playerid = other.Playerid;
            BaseType = other.BaseType;
            StealType = other.StealType;
            RunnerHold = other.RunnerHold;
            TagAttempt = other.TagAttempt;

            this.statistic = statistic;
            this.expression = expression;
        }

        /// <summary>
        /// Keeps other's key and expression and replaces only the statistic, so the result differs
        /// from other in that one value.
        /// </summary>
        public BaseRunningPlaylistDescriptor(BaseRunningPlaylistDescriptor other, BaseRunningStatistic statistic)
        {
            Idd = other.Idd;
            Leagueid = other.Leagueid;
            Seasonid = other.Seasonid;
            Competitionid = other.Competitionid;
            Teamid = other.Teamid;
            Gameid = other.Gameid;
            Playerid = other.Playerid;
            BaseType = other.BaseType;
            StealType = other.StealType;
            RunnerHold = other.RunnerHold;
            TagAttempt = other.TagAttempt;

            this.statistic = statistic;
            this.expression = other.expression;
        }

        /// <summary>
        /// Joins all thirteen values with semicolons in declaration order. For example, Idd 7,
        /// Leagueid 2, every other key field 0 and expression x give "7;2;0;0;0;0;0;0;0;0;0;S;x",
        /// where S is the statistic's text. A null expression gives an empty last field, and
        /// semicolons inside it are not escaped.
        /// </summary>
        public override string ToString()
        {
            return $"{Idd};{Leagueid};{Seasonid};{Competitionid};{Teamid};{Gameid};{Playerid};{BaseType};" +
                   $"{StealType};{RunnerHold};{TagAttempt};{statistic};{expression}";
        }
    }
}
