/*
 * Turns a ScoreFilter's selected options into filter-expression strings on a signed "score" field.
 * The code treats a value under one "top" flag and its negation under the other flag as the same
 * margin. Each public entry reads the same five parts of the filter: ranges, downs, ups, tie and
 * withins. It turns every active facet into one clause and Or-joins all clauses. Margin clauses
 * are split by half-inning: the chosen value applies when top matches the viewing side, and the
 * negated value with a reversed comparison applies otherwise. The entry points differ only in
 * their leaf builders: plain score tests, or score tests each paired with lastpitch equal to
 * "true".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    /// <summary>
    /// Holds no fields and every helper is static, so one instance can serve any number of filters.
    /// </summary>
    public sealed class ScoreExpressionConverter : IDataFilterExpressionConverter<ScoreFilter, DataFilterStringExpression>
    {
        /// <summary>
        /// Builds the plain score expression. A null filter is rejected through ModelContract, and
        /// context is not read.
        /// </summary>
        public DataFilterStringExpression GetExpression(ScoreFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // The viewing side is the pitcher for every player type except Batter and
            // SingleBatter. It decides which top value pairs with the unnegated score.
            var pitcherView = filter.ApplyToPlayerType != PlayerFilterType.Batter && filter.ApplyToPlayerType != PlayerFilterType.SingleBatter;
            // A facet whose model equals 5 is open-ended: down 5 becomes score <= -5 and up 5
            // becomes score >= 5, instead of an exact match.
            var treshold = 5;

            var expressions = new List<string>();

            // Range facets with no bounds are dropped. On a kept facet, an empty minimum or
            // maximum becomes null, which leaves that side of the range open.
            var ranges = filter.Ranges.AllFacets.Cast<RangeFilterFacet<int>>().Where(r => !r.IsEmpty).ToArray();
            if (ranges.Any())
            {
                expressions.AddRange(ranges.Select(x => ScoreRange(pitcherView, x.IsEmptyMinimum() ? null : x.Minimum, x.IsEmptyMaximum() ? null : x.Maximum)));
            }

            var downs = filter.Downs.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (downs.Any())
            {
                // Downs arrive as positive counts and are negated here. For example, down 2 in
                // pitcher view gives (top true and score = -2) or (top false and score = 2).
                expressions.AddRange(downs.Select(x => Score(pitcherView, x.Model == treshold ? CompareOptions.LessOrEqual : CompareOptions.Equal, -x.Model)));
            }

            var ups = filter.Ups.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (ups.Any())
            {
                // Ups keep their sign. For example, up 3 in batter view gives (top false and score
                // = 3) or (top true and score = -3).
                expressions.AddRange(ups.Select(x => Score(pitcherView, x.Model == treshold ? CompareOptions.GreaterOrEqual : CompareOptions.Equal, x.Model)));
            }

            if (filter.Tie.IsSelected)
            {
                // A tie needs no half-inning split because zero is its own negation.
                expressions.Add(DataFilterStringExpression.Build<int>("score", 0, CompareOptions.Equal));
            }

            var withins = filter.Withins.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (withins.Any())
            {
                // Withins are symmetric around zero, so they also skip the top split. Within 2
                // gives -2 <= score <= 2, while within 5 gives score <= -5 or score >= 5.
                expressions.AddRange(withins.Select(x => x.Model == treshold ? DataFilterStringExpression.Or(BuildScore(CompareOptions.LessOrEqual,-x.Model), BuildScore(CompareOptions.GreaterOrEqual, x.Model)) : 
                DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(BuildScore(CompareOptions.GreaterOrEqual, -x.Model), BuildScore(CompareOptions.LessOrEqual, x.Model)))));
            }

            // All clauses from all parts are Or-joined, so a row passes if it meets any one
            // selected option.
            return (DataFilterStringExpression)DataFilterStringExpression.Or(expressions, false);
        }

        /// <summary>
        /// Emits the half-inning test as a comparison of top with the string "true" or "false".
        /// </summary>
        private static string Top(bool value)
        {
            return DataFilterStringExpression.Build<string>("top", value ? "true" : "false", CompareOptions.Equal);
        }

        private static string BuildScore(CompareOptions opt, int value)
        {
            return DataFilterStringExpression.Build<int>("score", opt, value);
        }

        /// <summary>
        /// Ands the half-inning test with one score comparison and passes the pair through
        /// InBracketsSafe before it joins an Or.
        /// </summary>
        private static string ScoreForInning(bool topInning, CompareOptions opt, int value)
        {
            return DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(Top(topInning), BuildScore(opt, value)));
        }

        /// <summary>
        /// Matches one margin in either half-inning. The value is used as given when top equals
        /// pitcherView; otherwise it is negated and its comparison is flipped by Reverse. For
        /// example, (LessOrEqual, -5) in pitcher view also yields top false with score &gt;= 5.
        /// </summary>
        private static string Score(bool pitcherView, CompareOptions opt, int value)
        {
            var anyInningExpression = DataFilterStringExpression.Or(ScoreForInning(pitcherView, opt, value), ScoreForInning(!pitcherView, Reverse(opt), -value));
            return anyInningExpression;
        }

        /// <summary>
        /// The top test is always the first term. A null bound is skipped, so that side of the
        /// range stays open.
        /// </summary>
        private static string ScoreRangeForInning(bool topInning, int? min, int? max)
        {
            var expressions = new List<string>() { Top(topInning) };

            if (min != null)
                expressions.Add(BuildScore(CompareOptions.GreaterOrEqual, min.Value));

            if (max != null)
                expressions.Add(BuildScore(CompareOptions.LessOrEqual, max.Value));

            return DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(expressions));
        }

        /// <summary>
        /// Negating a range swaps its ends, so min 1 and max 3 for the viewing side become -3 to -1
        /// in the other half. A null end stays null after negation and so stays open.
        /// </summary>
        private static string ScoreRange(bool pitcherView, int? min, int? max)
        {
            var anyInningExpression = DataFilterStringExpression.Or(ScoreRangeForInning(pitcherView, min, max), ScoreRangeForInning(!pitcherView, -max, -min));
            return anyInningExpression;
        }

        /// <summary>
        /// Flips a comparison so it still holds after both sides are negated. Equal maps to itself.
        /// </summary>
        private static CompareOptions Reverse(CompareOptions opt)
        {
            switch (opt)
            {
                case CompareOptions.Greater:
                    return CompareOptions.Less;
                case CompareOptions.GreaterOrEqual:
                    return CompareOptions.LessOrEqual;
                case CompareOptions.Less:
                    return CompareOptions.Greater;
                case CompareOptions.LessOrEqual:
                    return CompareOptions.GreaterOrEqual;
                case CompareOptions.Equal:
                    return CompareOptions.Equal;
                // Any other option has no flipped form here, so it throws NotSupportedException
                // out of every Score and ScoreRange variant that calls this.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Walks the filter the same way as GetExpression, but every score comparison is paired
        /// with lastpitch equal to "true", so only rows flagged as a last pitch can match.
        /// </summary>
        public static string GetNonPitchPropertiesExpression(ScoreFilter filter)
        {
            var pitcherView = filter.ApplyToPlayerType != PlayerFilterType.Batter && filter.ApplyToPlayerType != PlayerFilterType.SingleBatter;
            var treshold = 5;

            var expressions = new List<string>();

            var ranges = filter.Ranges.AllFacets.Cast<RangeFilterFacet<int>>().Where(r => !r.IsEmpty).ToArray();
            if (ranges.Any())
            {
                expressions.AddRange(ranges.Select(x => ScoreRangeMatchWitchLastPitch(pitcherView, x.IsEmptyMinimum() ? null : x.Minimum, x.IsEmptyMaximum() ? null : x.Maximum)));
            }

            var downs = filter.Downs.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (downs.Any())
            {
                expressions.AddRange(downs.Select(x => ScoreMatchWitchLastPitch(pitcherView, x.Model == treshold ? CompareOptions.LessOrEqual : CompareOptions.Equal, -x.Model)));
            }

            var ups = filter.Ups.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (ups.Any())
            {
                expressions.AddRange(ups.Select(x => ScoreMatchWitchLastPitch(pitcherView, x.Model == treshold ? CompareOptions.GreaterOrEqual : CompareOptions.Equal, x.Model)));
            }

            if (filter.Tie.IsSelected)
            {
                expressions.Add(BuildTieMatchWitchLastPitch());
            }

            var withins = filter.Withins.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (withins.Any())
            {
                expressions.AddRange(withins.Select(x => x.Model == treshold ? DataFilterStringExpression.Or(BuildScoreMatchWitchLastPitch(CompareOptions.LessOrEqual, -x.Model), BuildScoreMatchWitchLastPitch(CompareOptions.GreaterOrEqual, x.Model)) :
                DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(BuildScoreMatchWitchLastPitch(CompareOptions.GreaterOrEqual, -x.Model), BuildScoreMatchWitchLastPitch(CompareOptions.LessOrEqual, x.Model)))));
            }

            return DataFilterStringExpression.Or(expressions, false);
        }

        /// <summary>
        /// Ties still need no half-inning split; only the lastpitch condition is added.
        /// </summary>
        private static string BuildTieMatchWitchLastPitch()
        {
            return DataFilterStringExpression.And(DataFilterStringExpression.Build<string>("lastpitch", "true", CompareOptions.Equal), DataFilterStringExpression.Build<int>("score", 0, CompareOptions.Equal));
        }

        /// <summary>
        /// Each call carries its own lastpitch test, so a range with both bounds repeats that test
        /// once per bound inside the same And.
        /// </summary>
        private static string BuildScoreMatchWitchLastPitch(CompareOptions opt, int value)
        {
            return DataFilterStringExpression.And(DataFilterStringExpression.Build<string>("lastpitch", "true", CompareOptions.Equal), DataFilterStringExpression.Build<int>("score", opt, value));
        }

        /// <summary>
        /// Same grouping as ScoreForInning, with the lastpitch-paired comparison as the score term.
        /// </summary>
        private static string ScoreForInningMatchWitchLastPitch(bool topInning, CompareOptions opt, int value)
        {
            return DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(Top(topInning), BuildScoreMatchWitchLastPitch(opt, value)));
        }

        /// <summary>
        /// Works like Score: the negated, reversed comparison covers the other half-inning.
        /// </summary>
        private static string ScoreMatchWitchLastPitch(bool pitcherView, CompareOptions opt, int value)
        {
            var anyInningExpression = DataFilterStringExpression.Or(ScoreForInningMatchWitchLastPitch(pitcherView, opt, value), ScoreForInningMatchWitchLastPitch(!pitcherView, Reverse(opt), -value));
            return anyInningExpression;
        }

        /// <summary>
        /// Starts from the top test and adds one lastpitch-paired comparison for each non-null
        /// bound.
        /// </summary>
        private static string ScoreRangeForInningMatchWitchLastPitch(bool topInning, int? min, int? max)
        {
            var expressions = new List<string>() { Top(topInning) };

            if (min != null)
                expressions.Add(BuildScoreMatchWitchLastPitch(CompareOptions.GreaterOrEqual, min.Value));

            if (max != null)
                expressions.Add(BuildScoreMatchWitchLastPitch(CompareOptions.LessOrEqual, max.Value));

            return DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(expressions));
        }

        /// <summary>
        /// Uses the same bound swap as ScoreRange. For example, min null and max 2 give score &lt;=
        /// 2 for the viewing side and score &gt;= -2 in the other half.
        /// </summary>
        private static string ScoreRangeMatchWitchLastPitch(bool pitcherView, int? min, int? max)
        {
            var anyInningExpression = DataFilterStringExpression.Or(ScoreRangeForInningMatchWitchLastPitch(pitcherView, min, max), ScoreRangeForInningMatchWitchLastPitch(!pitcherView, -max, -min));
            return anyInningExpression;
        }

        /// <summary>
        /// Produces the same clauses as GetExpression, including the half-inning split and the
        /// threshold rules, with no lastpitch pairing, and returns a plain string.
        /// </summary>
        public static string GetNonPitchPropertiesForBaserunnerExpression(ScoreFilter filter)
        {
            var pitcherView = filter.ApplyToPlayerType != PlayerFilterType.Batter && filter.ApplyToPlayerType != PlayerFilterType.SingleBatter;
            var treshold = 5;

            var expressions = new List<string>();

            var ranges = filter.Ranges.AllFacets.Cast<RangeFilterFacet<int>>().Where(r => !r.IsEmpty).ToArray();
            if (ranges.Any())
            {
                expressions.AddRange(ranges.Select(x => ScoreRangeMatch(pitcherView, x.IsEmptyMinimum() ? null : x.Minimum, x.IsEmptyMaximum() ? null : x.Maximum)));
            }

            var downs = filter.Downs.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (downs.Any())
            {
                expressions.AddRange(downs.Select(x => ScoreMatch(pitcherView, x.Model == treshold ? CompareOptions.LessOrEqual : CompareOptions.Equal, -x.Model)));
            }

            var ups = filter.Ups.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (ups.Any())
            {
                expressions.AddRange(ups.Select(x => ScoreMatch(pitcherView, x.Model == treshold ? CompareOptions.GreaterOrEqual : CompareOptions.Equal, x.Model)));
            }

            if (filter.Tie.IsSelected)
            {
                expressions.Add(BuildTieMatch());
            }

            var withins = filter.Withins.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<int>>().ToArray();
            if (withins.Any())
            {
                expressions.AddRange(withins.Select(x => x.Model == treshold ? DataFilterStringExpression.Or(BuildScoreMatch(CompareOptions.LessOrEqual, -x.Model), BuildScoreMatch(CompareOptions.GreaterOrEqual, x.Model)) :
                DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(BuildScoreMatch(CompareOptions.GreaterOrEqual, -x.Model), BuildScoreMatch(CompareOptions.LessOrEqual, x.Model)))));
            }

            return DataFilterStringExpression.Or(expressions, false);
        }

        /// <summary>
        /// Yields the same plain score comparison as BuildScore.
        /// </summary>
        private static string BuildScoreMatch(CompareOptions opt, int value)
        {
            return DataFilterStringExpression.Build<int>("score", opt, value);
        }

        /// <summary>
        /// Yields the same score = 0 clause that GetExpression builds inline.
        /// </summary>
        private static string BuildTieMatch()
        {
            return DataFilterStringExpression.Build<int>("score", 0, CompareOptions.Equal);
        }

        /// <summary>
        /// Pairs the half-inning test with a plain score comparison, as ScoreForInning does.
        /// </summary>
        private static string ScoreForInningMatch(bool topInning, CompareOptions opt, int value)
        {
            return DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And( Top(topInning), BuildScoreMatch(opt, value)));
        }

        /// <summary>
        /// Matches the margin as given for the viewing side and negated, with a reversed
        /// comparison, for the other half-inning.
        /// </summary>
        private static string ScoreMatch(bool pitcherView, CompareOptions opt, int value)
        {
            var anyInningExpression = DataFilterStringExpression.Or(ScoreForInningMatch(pitcherView, opt, value), ScoreForInningMatch(!pitcherView, Reverse(opt), -value));
            return anyInningExpression;
        }

        /// <summary>
        /// Only the non-null bounds become comparisons; the top test is always present.
        /// </summary>
        private static string ScoreRangeForInningMatch(bool topInning, int? min, int? max)
        {
            var expressions = new List<string>() { Top(topInning) };

            if (min != null)
                expressions.Add(BuildScoreMatch(CompareOptions.GreaterOrEqual, min.Value));

            if (max != null)
                expressions.Add(BuildScoreMatch(CompareOptions.LessOrEqual, max.Value));

            return DataFilterStringExpression.InBracketsSafe(DataFilterStringExpression.And(expressions));
        }

        /// <summary>
        /// Mirrors the range into the other half-inning by negating and swapping min and max.
        /// </summary>
        private static string ScoreRangeMatch(bool pitcherView, int? min, int? max)
        {
            var anyInningExpression = DataFilterStringExpression.Or(ScoreRangeForInningMatch(pitcherView, min, max), ScoreRangeForInningMatch(!pitcherView, -max, -min));
            return anyInningExpression;
        }
    }
}
