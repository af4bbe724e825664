/*
 * Runs tagging-template exports behind a non-modal progress dialog, handing the file writing to
 * TaggingViewModel. Two ExportToFile overloads export one template, given either as a template
 * view model or as a row, to a single file. ExportToFolder writes several rows into a directory.
 * Each method first resets the dialog state: file, folder, item count, CanCancel and Completed. It
 * then reports stages, completes the dialog with Success, or with Failed before rethrowing, so the
 * caller also sees the exception.
 */
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class ExportTaggingTemplatesDialogViewModel : ExportDialogViewModelBase
{
    public ExportTaggingTemplatesDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IJobProgressManager jobProgressManager)
        : base(infrastructureBroker, appBroker, jobProgressManager)
    {
        IsModal = false;
        Title = "Export Tagging Templates";
    }

    public async Task ExportToFile(TaggingViewModel taggingViewModel, TaggingTemplateViewModel template, string exportFilePath)
    {
        // The folder is derived from the file path. A bare file name with no directory part gives
        // an empty folder.
        ExportFile = exportFilePath;
        ExportFolder = Path.GetDirectoryName(exportFilePath);
        ItemsCount = 1;
        CanCancel = true;
        Completed = false;

        Title = $"Export Tagging Template: {template.Name}";
        ReportStage(0, "Preparing export...");

        try
        {
            // A single template has no finer progress, so the dialog jumps from 0 to 25 percent
            // and then straight to completion.
            ReportStage(25, $"Exporting template: {template.Name}");
            await taggingViewModel.ExportTemplateToFileAsync(template, exportFilePath);
            CompleteExport("Export is available.", ExportResult.Success);
        }
        catch
        {
            // The dialog shows the failure first, and then the original exception propagates to
            // the caller unchanged.
            CompleteExport($"Unable to export template '{template.Name}'.", ExportResult.Failed);
            throw;
        }
    } 

    public async Task ExportToFile(TaggingViewModel taggingViewModel, TaggingTemplateRowViewModel row, string exportFilePath)
    {
        ExportFile = exportFilePath;
        ExportFolder = Path.GetDirectoryName(exportFilePath);
        ItemsCount = 1;
        CanCancel = true;
        Completed = false;

        Title = $"Export Tagging Template: {row.Title}";
        ReportStage(0, "Preparing export...");

        try
        {
            ReportStage(25, $"Exporting template: {row.Title}");
            await taggingViewModel.ExportTemplateToFileAsync(row, exportFilePath);
            CompleteExport("Export is available.", ExportResult.Success);
        }
        catch
        {
            CompleteExport($"Unable to export template '{row.Title}'.", ExportResult.Failed);
            throw;
        }
    }

    public async Task ExportToFolder(TaggingViewModel taggingViewModel, string exportDirectory, IEnumerable<TaggingTemplateRowViewModel> rows)
    {
        // The rows are materialized once, so ItemsCount and the list passed to the export describe
        // the same rows.
        var rowList = rows.ToList();

        // No single file represents a multi-template export, so any file left by an earlier single
        // export is cleared.
        ExportFile = null;
        ExportFolder = exportDirectory;
        ItemsCount = rowList.Count;
        CanCancel = true;
        Completed = false;

        Title = "Export Tagging Templates";
        ReportStage(0, "Preparing export...");

        try
        {
            // Each progress callback from the tagging view model is mapped onto a stage. For
            // example, item 2 of 4 at 50 percent shows "Exporting template 2 of 4: " followed by
            // the template title.
            await taggingViewModel.ExportTemplatesToFilesAsync(rowList, exportDirectory, progress =>
            {
                ReportStage(progress.ProgressPercent, $"Exporting template {progress.CurrentItemIndex} of {progress.TotalItems}: {progress.TemplateTitle}");
            });

            CompleteExport("Export is available.", ExportResult.Success);
        }
        catch
        {
            // One message covers every failure, because the exception does not identify which
            // template failed.
            CompleteExport("One or more tagging templates could not be exported.", ExportResult.Failed);
            throw;
        }
    }
}
