/*
 * Checks the filters HalfCourtPlaceholderFactory builds for the jump shot sections by capturing
 * every placeholder request. CapturingPlaceholderFactory records each call's name, operator and
 * filters, and returns a placeholder that carries only the name. Its enum-based methods throw, so
 * the sections tested must not call them. The long band comes out as one query string, and Jump
 * Shots as three such strings for distances 1 to 3, joined with Or.
 */
using TelvaRia.Core.Services.Tags.BuiltinReports;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Generic;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.Reporting;

namespace Pelberia.Tests.TelvaRia;

// The Half Court Summary splits jump shots by distance band; blocked shots and shots fouled
// during the attempt are not counted, and "Jump Shots" joins the three bands with Or.
public class HalfCourtSummaryTests
{
    private sealed class CapturingPlaceholderFactory : IPlaceholderFactory
    {
        public List<(string Name, LogicalOperator Op, IFilter[] Filters)> Calls { get; } = new();

        /// <summary>
        /// The one-filter overload records its call with LogicalOperator.None.
        /// </summary>
        public TagPlaceholder GetTagPlaceholder(string name, IFilter filter) => GetTagPlaceholder(name, LogicalOperator.None, filter);

        public TagPlaceholder GetTagPlaceholder(string name, LogicalOperator op, params IFilter[] filters)
        {
            Calls.Add((name, op, filters));
            return new TagPlaceholder { Name = name };
        }

        /// <summary>
        /// Grouping and generation stage are dropped; only the name, operator and filters are
        /// recorded.
        /// </summary>
        public TagPlaceholder GetTagPlaceholder(string name, LogicalOperator op, ExpressionGrouping grouping, ReportGenerationStageType generationStageType, params IFilter[] filters) =>
            GetTagPlaceholder(name, op, filters);

        public Task<TagPlaceholder> CreateEnumBasedPlaceholder<TFilter, TFiltrationType>(TFiltrationType filtrationType, string name) where TFilter : IDataFilter, new() where TFiltrationType : Enum =>
            throw new NotSupportedException();

        public Task<TagPlaceholder> CreateEnumBasedPlaceholder<TFilter, TFiltrationType>(string name, params TFiltrationType[] filtrationTypes) where TFilter : IDataFilter, new() where TFiltrationType : Enum =>
            throw new NotSupportedException();
    }

    [Fact]
    public void JumpShotSectionsFilterByDistanceBandWithoutBlockedOrFouledShots()
    {
        var placeholders = new CapturingPlaceholderFactory();
        var factory = new HalfCourtPlaceholderFactory(null!, placeholders);

        factory.CreateLongJumpShots();
        factory.CreateJumpShots();

        var play = (int)FiltrationPlayType.JumpShot;
        // Calls[0] belongs to CreateLongJumpShots, which runs first; it must make exactly one
        // request for Calls[1] to be the Jump Shots call.
        var longBand = ((QueryStringFilter)placeholders.Calls[0].Filters.Single()).FilterString;
        Assert.Equal($"(result nin [12,10] and play eq {play} and distance eq {(int)FiltrationShotDistance.Long3pt})", longBand);

        var all = placeholders.Calls[1];
        Assert.Equal(LogicalOperator.Or, all.Op);
        // The three band filters must appear in distance order 1, 2, 3.
        Assert.Equal(new[] { 1, 2, 3 }.Select(d => $"(result nin [12,10] and play eq {play} and distance eq {d})"),
                     all.Filters.Cast<QueryStringFilter>().Select(f => f.FilterString));
    }
}
