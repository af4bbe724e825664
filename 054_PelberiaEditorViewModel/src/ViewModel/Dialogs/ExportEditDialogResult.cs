/*
 * Immutable result objects record what the user chose in the export-edit dialog, with one sealed
 * subclass for each destination. The extension method reads the dialog view model's ExportTo value
 * and builds the matching result. It copies only the fields that the chosen destination uses.
 */
using System;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs;

/// <summary>
/// Base result for an ExportEditDialog.
/// </summary>
public abstract class ExportEditDialogResultBase
{
    /// <summary>
    /// Both paths are stored exactly as given, without any checks.
    /// </summary>
    protected ExportEditDialogResultBase(string rootPath, string editFolder)
    {
        RootPath = rootPath;
        EditFolder = editFolder;
    }

    public string RootPath { get; }
    public string EditFolder { get; }
}

/// <summary>
/// Result for an ExportEditDialog to output files to a folder.
/// </summary>
public sealed class ExportEditDialogResultFolder : ExportEditDialogResultBase
{
    /// <summary>
    /// The folder result is the only one that carries the SingleMp4, IncludeTextOverlay and Express
    /// flags.
    /// </summary>
    public ExportEditDialogResultFolder(
        string rootPath,
        string editFolder,
        bool singleMp4,
        bool includeTextOverlay,
        bool express,
        ExportContent exportContent) : base(rootPath, editFolder)
    {
        SingleMp4 = singleMp4;
        IncludeTextOverlay = includeTextOverlay;
        Express = express;
        ExportContent = exportContent;
    }

    public bool SingleMp4 { get; }
    public bool IncludeTextOverlay { get; }
    public bool Express { get; }
    public ExportContent ExportContent { get; }
}

/// <summary>
/// Result for an ExportEditDialog used by the DaltatoEdit exporter.
/// </summary>
public sealed class ExportEditDialogResultDaltatoEdit : ExportEditDialogResultBase
{
    /// <summary>
    /// DaltatoEdit export needs only the root path and edit folder.
    /// </summary>
    public ExportEditDialogResultDaltatoEdit(
        string rootPath,
        string editFolder) : base(rootPath, editFolder)
    {
    }
}

/// <summary>
/// The CSV result keeps the export content choice but none of the video-related flags.
/// </summary>
public sealed class ExportEditDialogResultCsv : ExportEditDialogResultBase
{
    public ExportEditDialogResultCsv(
        string rootPath,
        string editFolder,
        ExportContent exportContent) : base(rootPath, editFolder)
    {
        ExportContent = exportContent;
    }

    public ExportContent ExportContent { get; }
}

public static class ExportEditDialogViewModelExtensions
{
    /// <summary>
    /// Each branch passes RootPath and the result of GetEditFolderTrimmed to the base constructor.
    /// Any ExportTo value without a branch throws NotSupportedException, so a new destination needs
    /// its own case here.
    /// </summary>
    public static ExportEditDialogResultBase GetDialogResult(this ExportEditDialogViewModel vm) =>
        vm.ExportTo switch
        {
            ExportDestination.DaltatoEdit => new ExportEditDialogResultDaltatoEdit(
                vm.RootPath,
                vm.GetEditFolderTrimmed()),
            ExportDestination.Folder => new ExportEditDialogResultFolder(
                vm.RootPath,
                vm.GetEditFolderTrimmed(),
                vm.SingleMp4,
                vm.IncludeTextOverlay,
                vm.Express,
                vm.ExportContent),
            ExportDestination.Csv => new ExportEditDialogResultCsv(
                vm.RootPath,
                vm.GetEditFolderTrimmed(),
                vm.ExportContent),
            _ => throw new NotSupportedException()
        };
}
