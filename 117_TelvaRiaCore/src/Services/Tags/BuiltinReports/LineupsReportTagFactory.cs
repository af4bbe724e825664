/*
 * Exposes the Lineups report: key and name are both "Lineups", sorting is enabled, and there is
 * one tag at rank Zero from the lineups placeholder factory.
 */
using TelvaRia.Core.Enums;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class LineupsReportTagFactory : ILineupsReportTagFactory, ICustomReportTagFactory
{
    private readonly ILineupsPlaceholderFactory _tagsPlaceholderFactory;

    public LineupsReportTagFactory(ILineupsPlaceholderFactory tagsPlaceholderFactory)
    {
        _tagsPlaceholderFactory = tagsPlaceholderFactory;
    }

    public string GetKey()
    {
        return "Lineups";
    }

    public string GetName()
    {
        return "Lineups";
    }

    /// <summary>
    /// This report allows sorting, unlike the Half Court Summary and Overall reports.
    /// </summary>
    public bool GetIsSortingEnabled()
    {
        return true;
    }
    
    public Task<IReadOnlyCollection<RankedTagPlaceholder>> GetTags()
    {
        // Nothing here awaits, so the one-element array is returned through Task.FromResult. An
        // array already satisfies IReadOnlyCollection.
        var placeholders = new[]
        {
            _tagsPlaceholderFactory.CreateOverallLineups().ToRankedPlaceholder(PlaceholderRank.Zero)
        };

        return Task.FromResult<IReadOnlyCollection<RankedTagPlaceholder>>(placeholders);
    }
}
