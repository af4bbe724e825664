/*
 * Builds the three exporter kinds by passing its arguments straight to their constructors. The
 * multi-game exporter takes its services from the view model, while the two single-game exporters
 * receive each service explicitly. Because those constructors compute `FileName`, each returned
 * instance is ready for `SelectFilePath` and `ExportToCsvFile`.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Export;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.Core.Export;

public class GameCsvExporterFactory : IGameCsvExporterFactory
{
    /// <summary>
    /// Only the window, view model and export type are needed; the data service, CSV helper,
    /// configuration and notifications come from the view model.
    /// </summary>
    public MultiGameCsvExporter CreateMultiGameCsvExporter(IWindowWrapper window, IMultiVisualizationViewModel multiGameViewModel, MultiGameCsvExportType exportType)
    {
        var instance = new MultiGameCsvExporter(window, multiGameViewModel, exportType);
        return instance;
    }

    public SingleGameCsvExporter CreateSingleGameCsvExporter(IWindowWrapper window, IDataService dataService, Game game, bool displayPickOffAttempts, ICsvExportHelper csvExportHelper, IConfigurationProvider configurationProvider, INotificationService notificationService, ILocalizationService localizationService)
    {
        var instance = new SingleGameCsvExporter(window, dataService, game, displayPickOffAttempts, csvExportHelper, configurationProvider, notificationService, localizationService);
        return instance;
    }

    /// <summary>
    /// `exportHomeTeam` chooses whose PitchCom list the exporter writes; an empty list leaves it
    /// with no file name.
    /// </summary>
    public PitchComSingleGameCsvExporter CreatePitchComSingleGameCsvExporter(IWindowWrapper window, IDataService dataService, Game game, bool exportHomeTeam, ICsvExportHelper csvExportHelper, IConfigurationProvider configurationProvider, INotificationService notificationService)
    {
        var instance = new PitchComSingleGameCsvExporter(window, dataService, game, exportHomeTeam, csvExportHelper, configurationProvider, notificationService);
        return instance;
    }
}
