/*
 * Describes what a multi-game visualization view model exposes: services for data access, CSV
 * export, configuration and notifications, plus a zone spray chart model and a stats view model.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

public interface IMultiGameVisualizationViewModel
{
    IDataService DataService { get; }
    ICsvExportHelper CsvExportHelper { get; }
    IConfigurationProvider ConfigurationProvider { get; }
    INotificationService NotificationService { get; }
    
    ZoneSprayChart Model { get; }
    MGChartStatsViewModel StatsViewModel { get; }
}
