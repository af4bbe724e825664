/*
 * Factory contract for three kinds of CSV exporter: multi-game, single-game and a pitch-com
 * single-game variant. Each creator takes the window wrapper. The multi-game creator otherwise
 * needs only the view model and an export type. The two single-game creators also take the data
 * service, the game, a CSV helper and configuration and notification services as arguments.
 */
using Pelberia.Baseball.Core.Export;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.Core.Services.Export;

public interface IGameCsvExporterFactory
{
	MultiGameCsvExporter CreateMultiGameCsvExporter(
		IWindowWrapper window,
		IMultiVisualizationViewModel multiGameViewModel,
		MultiGameCsvExportType exportType);
	SingleGameCsvExporter CreateSingleGameCsvExporter(
		IWindowWrapper window,
		IDataService dataService,
		Game game,
		bool displayPickOffAttempts,
		ICsvExportHelper csvExportHelper,
		IConfigurationProvider configurationProvider,
		INotificationService notificationService,
		ILocalizationService localizationService);
	/// <summary>
	/// Differs from the single-game creator above in two ways: it takes an exportHomeTeam flag
	/// instead of the pick-off flag, and it takes no localization service.
	/// </summary>
	PitchComSingleGameCsvExporter CreatePitchComSingleGameCsvExporter(
		IWindowWrapper window,
		IDataService dataService,
		Game game,
		bool exportHomeTeam,
		ICsvExportHelper csvExportHelper,
		IConfigurationProvider configurationProvider,
		INotificationService notificationService);
}
