/*
 * Turns a DataFilter's sub-filters into one combined string expression, for either the basic-stats
 * or the baserunning context. Each builder skips empty sub-filters and splits the rest by exact
 * runtime type against a per-context list. A listed type with an entry in that context's complex
 * map yields a two-part MatchExpression feeding two accumulators; other listed types go through
 * the singleton converter factory. Unlisted types form a player part that is ANDed in front of the
 * rest. A separate extension over filter collections builds the expression with an admin flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.Services.CustomDataFilters
{
    public static class DataFilterExtensions
    {
        /// <summary>
        /// Rejects a null filter, then dispatches on context. Any context other than BasicStats or
        /// Baserunning throws NotSupportedException.
        /// </summary>
        public static DataFilterStringExpression GetStringExpression
        (
            this DataFilter filter,
            FilterExpressionContext context)
        {
            ModelContract.RequiresArgumentNotNull(filter is not null, nameof(filter));

            switch (context)
            {
                case FilterExpressionContext.BasicStats: return StringExpressionBasicStats(filter);
                case FilterExpressionContext.Baserunning: return StringExpressionBaserunning(filter, context);

                default:
                    throw new NotSupportedException<FilterExpressionContext>(context);
            }
        }

        /// <summary>
        /// Sub-filter types treated as match conditions in the basic-stats context. Contains
        /// compares exact runtime types, so a subclass of a listed type lands in the player pass
        /// instead.
        /// </summary>
        static readonly Type[] BasicStatsFilters = [
            typeof(BaserunnerMovementFilter),
            typeof(BaserunnersFilter),
            typeof(CountFilter),
            typeof(PitchCountFilter),
            typeof(PitchSequenceFilter),
            typeof(ScoreFilter),
            typeof(PitchTypeVelocityFilter),
            typeof(PitchResultFilter),
            typeof(BuntsFilter),
            typeof(BipTypeFilter),
            typeof(BipResultFilter),
            typeof(NonBipResultFilter),
            typeof(InZoneFilter)
        ];
        /// <summary>
        /// Same list as BasicStatsFilters without BaserunnersFilter, so in the baserunning context
        /// a BaserunnersFilter is converted in the second, player pass.
        /// </summary>
        static readonly Type[] BaserunningFilters = [
            typeof(BaserunnerMovementFilter),
            typeof(CountFilter),
            typeof(PitchCountFilter),
            typeof(PitchSequenceFilter),
            typeof(ScoreFilter),
            typeof(PitchTypeVelocityFilter),
            typeof(PitchResultFilter),
            typeof(BuntsFilter),
            typeof(BipTypeFilter),
            typeof(BipResultFilter),
            typeof(NonBipResultFilter),
            typeof(InZoneFilter)
        ];

        /// <summary>
        /// Types whose expression is split in two. Expression is ANDed into the pitch-properties
        /// accumulator and AdditionalExpression into the general matching accumulator. Only types
        /// also in BasicStatsFilters ever reach these entries.
        /// </summary>
        static readonly Dictionary<Type, Func<DataFilterStringExpressionConverterFactory, IDataFilter, MatchExpression>> ComplexMatchPitchPropsExpressions = new()
        {
            { typeof(ScoreFilter), (f, v) => GetComplexExpression(f, (ScoreFilter)v) },
            { typeof(BipTypeFilter), (f, v) => GetComplexExpression(f, (BipTypeFilter)v) },
            { typeof(NonBipResultFilter), (f, v) => GetComplexExpression(f, (NonBipResultFilter)v) },
            { typeof(BipResultFilter), (f, v) => GetComplexExpression(f, (BipResultFilter)v) }
        };

        /// <summary>
        /// Baserunning variant: ScoreFilter and BuntsFilter use the baserunner-specific builders,
        /// while the three BIP and non-BIP entries reuse the basic-stats builders.
        /// </summary>
        static readonly Dictionary<Type, Func<DataFilterStringExpressionConverterFactory, IDataFilter, MatchExpression>> ComplexMatchPitchPropsForBaserunnerExpressions = new()
        {
            { typeof(ScoreFilter), (f, v) => GetComplexForBaserunnerExpression(f, (ScoreFilter)v) },
            { typeof(BipTypeFilter), (f, v) => GetComplexExpression(f, (BipTypeFilter)v) },
            { typeof(NonBipResultFilter), (f, v) => GetComplexExpression(f, (NonBipResultFilter)v) },
            { typeof(BipResultFilter), (f, v) => GetComplexExpression(f, (BipResultFilter)v) },
            { typeof(BuntsFilter), (f, v) => GetComplexForBaserunnerExpression(f, (BuntsFilter)v) }
        };

        private static DataFilterStringExpression StringExpressionBasicStats(DataFilter filter)
        {
            DataFilterStringExpressionConverterFactory dataFilterExpressionConverterFactory =
                DataFilterStringExpressionConverterFactory.Instance;
            DataFilterStringExpression matchingExpression = DataFilterStringExpression.Empty;
            DataFilterStringExpression matchingPitchPropsExpression = DataFilterStringExpression.Empty;

            // First pass over listed filters. Complex types feed both accumulators; the rest are
            // converted with the Default context, not BasicStats.
            foreach (var f in filter.Filters.Where(f => !f.IsEmpty && BasicStatsFilters.Contains(f.GetType())))
            {
                if (ComplexMatchPitchPropsExpressions.TryGetValue(f.GetType(), out var complexMatchPitchPropsExpression))
                {
                    var expression = complexMatchPitchPropsExpression(dataFilterExpressionConverterFactory, f);
                    // Example: a non-empty BipTypeFilter adds its non-pitch expression here and
                    // the converter's pitch-properties expression to matchingExpression on the
                    // next line. A NonBipResultFilter leaves AdditionalExpression unset, so null
                    // is what goes to And.
                    matchingPitchPropsExpression = DataFilterStringExpression.And(matchingPitchPropsExpression, expression.Expression);
                    matchingExpression = DataFilterStringExpression.And(matchingExpression, expression.AdditionalExpression);
                }
                else
                {
                    var expression = dataFilterExpressionConverterFactory.GetConverter(f)
                        .GetExpression(f, FilterExpressionContext.Default);
                    matchingExpression = DataFilterStringExpression.And(matchingExpression, expression);
                }
            }

            if (filter.Filters.Any(f => !f.IsEmpty && f is ScoreFilter) && matchingExpression.Expression.Equals(DataFilterStringExpression.Empty))
            {
                matchingExpression = DataFilterStringExpression.Empty;
            }

            // In the combined stats condition the matching part is placed before the
            // pitch-properties part.
            var expressions = DataFilterStringExpression.And(matchingExpression, matchingPitchPropsExpression);
            var playerExpressions = DataFilterStringExpression.Empty;
            // Second pass: every non-empty filter whose exact type is not listed, such as a
            // PlayerFilter, is added to the player expression.
            foreach (var filt in filter.Filters.Where(f => !f.IsEmpty && !BasicStatsFilters.Contains(f.GetType())))
            {
                DataFilterStringExpression exp = null;
                if (filt is PlayerFilter)
                {
                    // For a MyOwnPlayer player filter the sub-filter itself is not converted. The
                    // expression is built from filter.MainPlayerFilter, and continue skips the
                    // general converter.
                    if ((filt as PlayerFilter).PlayerType.Equals(PlayerFilterType.MyOwnPlayer))
                    {
                        exp = PlayerFilterExpressionConverter.GetCustomPitchPropertiesExpression(filter.MainPlayerFilter);
                        playerExpressions = DataFilterStringExpression.And(playerExpressions, exp);
                        continue;
                    }
                }
                exp = dataFilterExpressionConverterFactory.GetConverter(filt)
                    .GetExpression(filt, FilterExpressionContext.Default);
                playerExpressions = DataFilterStringExpression.And(playerExpressions, exp);
            }

            // Player conditions come first in the result, followed by the stats conditions.
            return DataFilterStringExpression.And(playerExpressions, expressions);
        }

        /// <summary>
        /// Reads only filter.NonBipResultFilter and ignores the Filters list; the single expression
        /// is still passed through And.
        /// </summary>
        public static DataFilterStringExpression StringExpressionNonBipResult(DataFilter filter)
        {
            var exp = NonBipResultExpressionConverter.GetNonPitchPropertiesExpression(filter.NonBipResultFilter);
            return DataFilterStringExpression.And(exp);
        }

        /// <summary>
        /// Two string parts returned by the complex builders. A builder that sets only Expression
        /// leaves AdditionalExpression null.
        /// </summary>
        private struct MatchExpression
        {
            public string AdditionalExpression { get; set; }

            public string Expression { get; set; }
        }

        /// <summary>
        /// Takes the factory argument only to fit the delegate shape of the complex maps. Both
        /// parts come from static BipTypeExpressionConverter calls, and the pitch-properties part
        /// takes no filter.
        /// </summary>
        private static MatchExpression GetComplexExpression(DataFilterStringExpressionConverterFactory factory, BipTypeFilter filter)
        {
            return new MatchExpression
            {
                Expression = BipTypeExpressionConverter.GetNonPitchPropertiesExpression(filter),
                AdditionalExpression = BipTypeExpressionConverter.GetPitchPropertiesExpression()
            };
        }

        private static MatchExpression GetComplexExpression(DataFilterStringExpressionConverterFactory factory, NonBipResultFilter filter)
        {
            return new MatchExpression
            {
                Expression = NonBipResultExpressionConverter.GetNonPitchPropertiesExpression(filter)
            };
        }

        /// <summary>
        /// Same shape as the BipTypeFilter builder, with both parts coming from
        /// BipResultExpressionConverter.
        /// </summary>
        private static MatchExpression GetComplexExpression(
            DataFilterStringExpressionConverterFactory factory,
            BipResultFilter filter)
        {
            return new MatchExpression
            {
                Expression = BipResultExpressionConverter.GetNonPitchPropertiesExpression(filter),
                AdditionalExpression = BipResultExpressionConverter.GetPitchPropertiesExpression()
            };
        }


        /// <summary>
        /// Sets only Expression, so in the basic-stats pass a ScoreFilter contributes only to the
        /// pitch-properties accumulator.
        /// </summary>
        private static MatchExpression GetComplexExpression(
            DataFilterStringExpressionConverterFactory factory,
            ScoreFilter filter)
        {

            return new MatchExpression
            {
                Expression = ScoreExpressionConverter.GetNonPitchPropertiesExpression(
                    filter
                    )
            };
        }

        // Baserunning
        private static DataFilterStringExpression StringExpressionBaserunning(DataFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            // Mirrors the basic-stats builder with two differences. The caller's context,
            // Baserunning when reached from GetStringExpression, goes to the ordinary converters
            // in both passes, and there is no MyOwnPlayer special case.
            DataFilterStringExpressionConverterFactory dataFilterExpressionConverterFactory =
                DataFilterStringExpressionConverterFactory.Instance;
            DataFilterStringExpression matchingExpression = DataFilterStringExpression.Empty;
            DataFilterStringExpression matchingPitchPropsExpression = DataFilterStringExpression.Empty;

            // First pass: a BuntsFilter is complex here, while in the basic-stats context it goes
            // through the ordinary converter.
            foreach (var f in filter.Filters.Where(f => !f.IsEmpty && BaserunningFilters.Contains(f.GetType())))
            {
                if (ComplexMatchPitchPropsForBaserunnerExpressions.TryGetValue(f.GetType(), out var complexMatchPitchPropsExpression))
                {
                    var expression = complexMatchPitchPropsExpression(dataFilterExpressionConverterFactory, f);
                    matchingPitchPropsExpression = DataFilterStringExpression.And(matchingPitchPropsExpression, expression.Expression);
                    matchingExpression = DataFilterStringExpression.And(matchingExpression, expression.AdditionalExpression);
                }
                else
                {
                    var expression = dataFilterExpressionConverterFactory.GetConverter(f)
                        .GetExpression(f, context);
                    matchingExpression = DataFilterStringExpression.And(matchingExpression, expression);
                }
            }

            // The accumulated matching part is carried into the result only when the check below
            // passes; otherwise Empty is used in its place.
            var updatedMatchingExp = DataFilterStringExpression.Empty;

            if (!matchingExpression.Expression.Equals(DataFilterStringExpression.Empty))
                updatedMatchingExp = matchingExpression;

            if (filter.Filters.Any(f => !f.IsEmpty && f is ScoreFilter) && matchingExpression.Expression.Equals(DataFilterStringExpression.Empty))
            {
                updatedMatchingExp = DataFilterStringExpression.Empty;
            }

            var expressions = DataFilterStringExpression.And(updatedMatchingExp, matchingPitchPropsExpression);
            var playerExpressions = DataFilterStringExpression.Empty;
            // Converts every unlisted non-empty filter with the same context, PlayerFilter
            // included.
            foreach (var f in filter.Filters.Where(f => !f.IsEmpty && !BaserunningFilters.Contains(f.GetType())))
            {
                var exp = dataFilterExpressionConverterFactory.GetConverter(f)
                    .GetExpression(f, context);
                playerExpressions = DataFilterStringExpression.And(playerExpressions, exp);
            }

            return DataFilterStringExpression.And(playerExpressions, expressions);
        }

        /// <summary>
        /// Baserunner-specific score condition; like the basic-stats builder it fills only
        /// Expression.
        /// </summary>
        private static MatchExpression GetComplexForBaserunnerExpression(
            DataFilterStringExpressionConverterFactory factory,
            ScoreFilter filter)
        {

            return new MatchExpression
            {
                Expression = ScoreExpressionConverter.GetNonPitchPropertiesForBaserunnerExpression(
                    filter
                    )
            };
        }

        /// <summary>
        /// Both parts come from BuntsExpressionConverter and both are built from the filter itself.
        /// </summary>
        private static MatchExpression GetComplexForBaserunnerExpression(
            DataFilterStringExpressionConverterFactory factory,
            BuntsFilter filter)
        {
            return new MatchExpression
            {
                Expression = BuntsExpressionConverter.GetNonPitchPropertiesForBaserunnerExpression(filter),
                AdditionalExpression = BuntsExpressionConverter.GetPropertiesForBaserunnerExpression(filter)
            };
        }

        /// <summary>
        /// Looks for the non-empty filter whose exact type is PlayerFilter. SingleOrDefault yields
        /// null when there is none and throws InvalidOperationException when there are two or more.
        /// The admin-aware player expression is always the first term of the AND.
        /// </summary>
        private static string GetStringExpressionPlayerFilterWithAdmin(this IEnumerable<IDataFilter> filters, bool isAdmin)
        {
            var playerFilter = filters.SingleOrDefault(
                f => !f.IsEmpty && f.GetType().Equals(typeof(PlayerFilter))) as PlayerFilter;

            var expressions = new string[]
            {
                PlayerFilterExpressionConverter.GetExpressionUnderAdmin(playerFilter, isAdmin).Expression
            };

            // The non-empty filters other than the PlayerFilter used above are added after it.
            return DataFilterStringExpression.And(expressions.Concat(
                filters.Where(
                    f => !f.IsEmpty && !ReferenceEquals(f, playerFilter)
                ).Select(f => Pelberia.Baseball.Model.DataFilters.DataFilterExtensions.GetStringExpression(f))));
        }

        /// <summary>
        /// With isAdmin false the whole collection goes to the model-layer GetStringExpression;
        /// only the admin path builds the player part separately. The fully qualified calls select
        /// the model-layer extension over the same-named methods in this class.
        /// </summary>
        public static string GetStringExpression(this IEnumerable<IDataFilter> filters, bool isAdmin)
        {
            return isAdmin
                ? GetStringExpressionPlayerFilterWithAdmin(filters, isAdmin)
                : Pelberia.Baseball.Model.DataFilters.DataFilterExtensions.GetStringExpression(filters);
        }
    }
}
