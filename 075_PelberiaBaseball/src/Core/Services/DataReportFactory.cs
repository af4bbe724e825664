/*
 * Builds data-panel reports on demand. A static table maps each DataPanelReports value to a lambda
 * that constructs the matching report from a filter, a progress reporter and the services held by
 * the factory. CreateReport looks up the lambda, runs it synchronously and wraps the new report in
 * a completed Task. Each lambda passes only the services its report's constructor takes: only the
 * count report receives the application state, and the count, plate-appearance and
 * hitting-approach reports also receive the configuration provider. A report type missing from the
 * table makes the dictionary lookup throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BallInPlay;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BasicStats;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.Baserunning;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.BuntAttempts;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiHitting;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.DesiPitching;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PickoffAttempt;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchCount;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PitchSummary;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateAppearance;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.PlateDiscipline;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting.Throwing;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Client;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

internal class DataReportFactory
{
  /// <summary>
  /// Shared by all factory instances. The six lambda parameters are, in order, filter, progress,
  /// client, time zones, configuration and application state.
  /// </summary>
  private static readonly Dictionary<DataPanelReports, Func<DataFilter, IProgress<string>, IPelberiaClient, ITimeZonesProvider, IConfigurationProvider, IApplicationStateProvider, IDataReport>>
    instance = new Dictionary<DataPanelReports, Func<DataFilter, IProgress<string>, IPelberiaClient, ITimeZonesProvider, IConfigurationProvider, IApplicationStateProvider, IDataReport>>
    {
#pragma warning disable CA2000 // Dispose objects before losing scope
      {DataPanelReports.BasicStats, (f, p, c, t, cp, _) => new BasicStatsReporting(f, p, c, t)},
      {DataPanelReports.Count, (f, p, c, t, cp, a) => new PitchCountReport(f, p, c, t, cp, a)},
      {DataPanelReports.PlateAppearance, (f, p, c, t, cp, _) => new PlateAppearanceReporting(f, p, c, t, cp)},
      {DataPanelReports.PickoffAttempt, (f, p, c, t, cp, _) => new PickoffAttemptReporting(f, p, c, t)},
      {DataPanelReports.HittingApproach, (f, p, c, t, cp, _) => new DesiHittingReporting(f, p, c, t, cp)},
      {DataPanelReports.Pitch, (f, p, c, t, cp, _) => new DesiPitchReporting(f, p, c, t)},
      {DataPanelReports.PlateDiscipline, (f, p, c, t, cp, _) => new PlateDisciplineReporting(f, p, c, t)},
      {DataPanelReports.Fielding, (f, p, c, t, cp, _) => new FieldingReporting(f, p, c, t)},
      {DataPanelReports.Baserunning, (f, p, c, t, cp, _) => new BaserunningReporting(f, p, c, t)},
      {DataPanelReports.Throwing, (f, p, c, t, cp, _) => new ThrowingReporting(f, p, c, t)},
      {DataPanelReports.BallInPlay, (f, p, c, t, cp, _) => new BallInPlayReporting(f, p, c, t)},
      {DataPanelReports.PitchSummary, (f, p, c, t, cp, _) => new PitchSummaryReporting(f, p, c, t)},
      {DataPanelReports.BuntAttempts, (f, p, c, t, cp, _) => new BuntAttemptsReporting(f, p, c, t)}
#pragma warning restore CA2000
    };

  private readonly IApplicationStateProvider _appState;
  private readonly IConfigurationProvider _configurationProvider;
  private readonly IPelberiaClient _client;
  private readonly ITimeZonesProvider _timeZonesProvider;

  /// <summary>
  /// Stores the services as given, and each report this factory creates receives them unchanged.
  /// </summary>
  public DataReportFactory(IPelberiaClient client, ITimeZonesProvider timeZonesProvider, IConfigurationProvider configurationProvider, IApplicationStateProvider appState)
  {
    _client = client;
    _timeZonesProvider = timeZonesProvider;
    _configurationProvider = configurationProvider;
    _appState = appState;
  }

  /// <summary>
  /// The report is constructed on the calling thread before the Task exists, so a constructor
  /// exception is thrown directly from this call and not through the Task. The factory keeps no
  /// reference to the report, so the caller is responsible for it.
  /// </summary>
  public Task<IDataReport> CreateReport(DataPanelReports reportType, DataFilter filter, IProgress<string> progressReporter) => Task.FromResult(instance[reportType](filter, progressReporter, _client, _timeZonesProvider, _configurationProvider, _appState));
}
