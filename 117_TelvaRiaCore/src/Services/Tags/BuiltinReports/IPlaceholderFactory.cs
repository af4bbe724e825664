/*
 * Builds tag placeholders from a name and filters joined by a logical operator, with an optional
 * grouping and generation stage. It can also build them asynchronously from the enum values of a
 * filtration type.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface IPlaceholderFactory
{
    TagPlaceholder GetTagPlaceholder(string name, IFilter filter);
    /// <summary>
    /// With params, callers can list filters directly; passing none gives an empty array, not null.
    /// </summary>
    TagPlaceholder GetTagPlaceholder(string name, LogicalOperator op, params IFilter[] filters);
    TagPlaceholder GetTagPlaceholder(string name, LogicalOperator op, ExpressionGrouping grouping, ReportGenerationStageType generationStageType, params IFilter[] filters);
    /// <summary>
    /// TFilter needs a public parameterless constructor because of the new() constraint, and
    /// TFiltrationType must be an enum.
    /// </summary>
    Task<TagPlaceholder> CreateEnumBasedPlaceholder<TFilter, TFiltrationType>(TFiltrationType filtrationType, string name) where TFilter : IDataFilter, new() where TFiltrationType : Enum;
    Task<TagPlaceholder> CreateEnumBasedPlaceholder<TFilter, TFiltrationType>(string name, params TFiltrationType[] filtrationTypes) where TFilter : IDataFilter, new() where TFiltrationType : Enum;
}
