/*
 * Describes an export request: ExportAction pairs the items to export with options, and each
 * options subclass adds the settings of one export kind to the shared output path and title.
 */
using System.Collections.Generic;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content;
using Pelberia.Editor.Model.Content.Interfaces;
using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Content.Interfaces;

public class ExportAction
{
	public ExportOptions Options { get; }

	public IEnumerable<IExportContent> Items { get; }
	
	public ExportAction(IEnumerable<IExportContent> items, ExportOptions options)
	{
		Options = options;
		Items = items;
	}
}

public class ExportOptions
{
	public string OutputPath { get; set; }
	public string Title { get; set; }
}

public class ExportFolderOptions : ExportOptions
{
	public bool SingleVideo { get; set; }
	public bool IncludeTextOverlay { get; set; }
	public PlaylistView Playlist { get; set; }
	public bool Express { get; set; }
}

public class ExportCsvOptions : ExportOptions
{
	public PlaylistView Playlist { get; set; }
}

public class ExportSynergyFileOptions : ExportOptions
{
	public CustomerEdit Edit { get; set; }
	public IEnumerable<EditorClip> Clips { get; set; }
	public PlaylistType PlaylistType { get; set; }
}

public static class ExportResultExtensions
{
	/// <summary>
	/// Folds one step's success into a running result: true keeps the result, false yields Failed,
	/// so result.Combine(true).Combine(false).Combine(true) ends as Failed.
	/// </summary>
	public static ExportResult Combine(this ExportResult result, bool success)
	{
		if (success)
			return result;

		return ExportResult.Failed;
	}
}
