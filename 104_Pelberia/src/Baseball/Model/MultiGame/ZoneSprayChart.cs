using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame;

/// <summary>
/// A zone/spray chart of a report tab: its data filter, its visual filter and settings, its report
/// data and the pitches it shows. <see cref="Pitches"/> is <see cref="AllPitches"/> seen through the
/// visual filter.
/// </summary>
/// <typeparam name="TPitch">The at-bat event wrapper the chart shows.</typeparam>
public abstract class ZoneSprayChart<TPitch> : ReactiveObject, IZoneSprayChart<TPitch> where TPitch : IAtBatEventWrapper
{
    private IReportData _reportData;
    private string _name;
    private string _linkUrl;
    private string _summary;
    private string _language;
    private bool _isVisibleInStackedView;

    protected ZoneSprayChart()
        : this(null, null, default, true)
    {
    }

    protected ZoneSprayChart(ZoneSprayChartReport report, DataFilter dataFilter, DataPanelReports reportType,
        bool isBaseball, IEnumerable<IMultiGameAtBat> atBats = null, string name = null)
    {
        Report = report;
        DataFilter = dataFilter;
        ReportType = reportType;
        AtBats = atBats;
        _name = name;
        _language = report?.Language;

        VisualFilter = new VisualFilter(this, isBaseball);
        VisualSettings = new ZoneSprayChartVisualSettings(this);
        AllPitches = new ReactiveList<TPitch>();
        Pitches = new FilterableCollection<TPitch>(AllPitches, new VisualFilterPredicate(VisualFilter));
    }

    public ZoneSprayChartReport Report { get; }

    public VisualFilter VisualFilter { get; }

    public DataFilter DataFilter { get; }

    public DataPanelReports ReportType { get; }

    /// <summary>
    /// The at-bats the chart was loaded with, if it was given them rather than loading its own.
    /// </summary>
    public IEnumerable<IMultiGameAtBat> AtBats { get; }

    public IReportData ReportData
    {
        get => _reportData;
        set => this.RaiseAndSetIfChanged(ref _reportData, value);
    }

    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value);
    }

    public string LinkUrl
    {
        get => _linkUrl;
        set => this.RaiseAndSetIfChanged(ref _linkUrl, value);
    }

    public string Summary
    {
        get => _summary;
        set => this.RaiseAndSetIfChanged(ref _summary, value);
    }

    public string Language
    {
        get => _language;
        set => this.RaiseAndSetIfChanged(ref _language, value);
    }

    public ZoneSprayChartVisualSettings VisualSettings { get; }

    public bool IsVisibleInStackedView
    {
        get => _isVisibleInStackedView;
        set => this.RaiseAndSetIfChanged(ref _isVisibleInStackedView, value);
    }

    public IReactiveList<TPitch> AllPitches { get; }

    public IFilterableCollection<TPitch> Pitches { get; }

    /// <summary>
    /// Shows the pitches that the data filter left visible; derived charts mark the pitches first.
    /// </summary>
    public virtual void ApplyDataFilter()
    {
        Pitches.ApplyFilter();
    }

    /// <summary>
    /// Shows the pitches that pass the visual filter's current selections.
    /// </summary>
    public virtual void ApplyVisualFilter()
    {
        VisualFilter.ApplyFilter();
        Pitches.ApplyFilter();
    }

    /// <summary>
    /// Gives a copy of this chart its pitches, report data, texts, visual settings and visual
    /// filter selections.
    /// </summary>
    protected void CopyTo(ZoneSprayChart<TPitch> chart)
    {
        CopyAllPitchesTo(chart.AllPitches);
        chart.ReportData = ReportData;
        chart.Name = Name;
        chart.LinkUrl = LinkUrl;
        chart.Summary = Summary;
        chart.Language = Language;
        chart.IsVisibleInStackedView = IsVisibleInStackedView;
        VisualSettings.CopyTo(chart.VisualSettings);
        chart.VisualFilter.Load(VisualFilter.GetSelectionState());
        chart.ApplyVisualFilter();
    }

    /// <summary>
    /// Puts this chart's pitches into a copy's list.
    /// </summary>
    protected abstract void CopyAllPitchesTo(IReactiveList<TPitch> allPitches);

    /// <summary>
    /// The visual filter judges the wrapped at-bat events, whatever wrapper the chart holds.
    /// </summary>
    private sealed class VisualFilterPredicate : IFilterPredicate<TPitch>
    {
        private readonly VisualFilter _filter;

        public VisualFilterPredicate(VisualFilter filter) => _filter = filter;

        public bool IsFiltered(TPitch item) => _filter.IsFiltered(item);
    }
}
