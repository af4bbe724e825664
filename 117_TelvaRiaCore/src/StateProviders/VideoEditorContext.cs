/*
 * VideoEditorContext is the payload of GoToVideoEditor, carrying a report expression, descriptor
 * and filtration statistic. VideoEditorParams holds playlist settings.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.StateProviders;

public class VideoEditorContext
{
    public VideoEditorContext(string reportExpression, PossessionReportId reportDescriptor, FiltrationStatistic filtrationStatistic)
    {
        ReportExpression = reportExpression;
        ReportDescriptor = reportDescriptor;
        FiltrationStatistic = filtrationStatistic;
    }

    /// <summary>
    /// These properties are settable, so a receiver can change the context after it is sent.
    /// VideoEditorParams is fixed at construction.
    /// </summary>
    public string ReportExpression { get; set; }
    public PossessionReportId ReportDescriptor { get; set; }
    public FiltrationStatistic FiltrationStatistic { get; set; }
}

public class VideoEditorParams
{
    public VideoEditorParams(string playListTitle, bool standardQuality, int maxClips)
    {
        PlayListTitle = playListTitle;
        StandardQuality = standardQuality;
        MaxClips = maxClips;
    }

    public string PlayListTitle { get; }
    public bool StandardQuality { get; }
    public int MaxClips { get; }
}
