using Pelberia.Editor.Services.Content.Export;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.ViewModel.Telemetry;
using Pelberia.Client;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Writes a matrix as a CSV file with one header row and one row per matrix row, using invariant
/// culture formatting.
/// </summary>
public class ExportMatrixCsvDialogViewModel : ExportDialogViewModelBase
{
    private readonly IFileSystemHelper _fileSystemHelper;

    public ExportMatrixCsvDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IJobProgressManager jobProgressManager, IFileSystemHelper fileSystemHelper)
        : base(infrastructureBroker, appBroker, jobProgressManager)
    {
        _fileSystemHelper = fileSystemHelper;

        IsModal = false;
        Title = "Matrix CSV:";
    }

    public async Task Export(string path, string uniqueFileName, MatrixViewModel matrixViewModel)
    {
        using var telemActivity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.ExportMatrixCsv);
        CanCancel = true;
        Completed = false;

        Title = $"Matrix CSV: {uniqueFileName}";
        ReportStage(0, "Preparing data...");

        // The leading empty cell sits above the row titles, so every data row lines up one column
        // to the right of the header.
        var headers = Collect(string.Empty, matrixViewModel.Columns.Select(x => CleanupText(x.Title)));
        // This is lazy and is only evaluated when the writer enumerates it, after the 50% stage
        // has been reported.
        var rows = matrixViewModel.Rows.Select(row => Collect(row.Title, row.Incidents.Select(incident => CleanupText(incident.Title))));

        ReportStage(50, "Exporting...");
        var result = await new CsvFileWriter(_fileSystemHelper)
            .Write(path, uniqueFileName, headers, rows, CultureInfo.InvariantCulture);

        ExportFolder = path;

        CompleteExport($"Exported to: {result}", ExportResult.Success);

        telemActivity?.SetStatus(ActivityStatusCode.Ok);
    }

    /// <summary>
    /// Strips a leading "- " prefix from titles so the exported cells hold only the title text.
    /// </summary>
    private static string CleanupText(string text)
    {
        return text.TrimStartString("- ");
    }

    /// <summary>
    /// Builds a list with the given item first, followed by the rest in order; for example, ("",
    /// [A, B]) gives ["", A, B].
    /// </summary>
    private static List<T> Collect<T>(T item, IEnumerable<T> others)
    {
        var list = new List<T> { item };
        list.AddRange(others);
        return list;
    }
}
