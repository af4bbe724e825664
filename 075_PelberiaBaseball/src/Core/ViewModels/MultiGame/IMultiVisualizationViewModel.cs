/*
 * Exposes what a multi-visualization view works with: data, CSV export, configuration and
 * notification services, plus the zone spray chart model and a stats view model.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public interface IMultiVisualizationViewModel
{
    IDataService DataService { get; }

    ICsvExportHelper CsvExportHelper { get; }


    IConfigurationProvider ConfigurationProvider { get; }

    INotificationService NotificationService { get; }

    ZoneSprayChart Model { get; }

    MGChartStatsViewModel StatsViewModel { get; }
}
