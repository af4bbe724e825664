/*
 * Sits between the tagging UI and the template repository, forwarding loading, listing, creating,
 * saving, renaming, duplicating, publishing, deleting, importing and exporting of tagging
 * templates. Templates open in panes are tracked in a DynamicData SourceList that callers add to,
 * remove from and observe. Opening and focusing a pane are not done here; they are requested by
 * raising events through the event manager. A recently-opened list of at most 20 entries is kept
 * in the user's tagging options, newest first. Export writes a canvas model to a file, taken
 * either from an open template's live canvas or from stored data deserialized by id, and batch
 * export gathers per-template failures and throws them together at the end.
 */
using Pelberia.Controls;
using Pelberia.Client;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Services.Tagging;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Data;
using ReactiveUI;
using DynamicData;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;
using ExportTaggingTemplate = Pelberia.Editor.Model.Constants.ExportTaggingTemplate;
using Pelberia.Editor.ViewModel.ViewModel.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Main
{
	/// <summary>
	/// Besides the injected services, the only state is the open-template list below.
	/// </summary>
	public class TaggingViewModel(ITaggingTemplateRepository taggingTemplateRepository, IUserConfigurationService userConfigurationService, IDialogService dialogService, IEventManager eventManager, IStorageLocator storageLocator, IUserContext userContext, ITaggingModelSerializer taggingSerializer, ITaggingModelDeserializer taggingDeserializer, IFileSystemHelper fileSystemHelper) : ReactiveObject
	{
		/// <summary>
		/// The Any checks in FocusOrOpenTemplate and FocusOpenedTemplate read open templates
		/// through this view.
		/// </summary>
		public IEnumerable<TaggingTemplateViewModel> OpenTemplates => _openTemplates.AsObservableList().Items;
		/// <summary>
		/// Changed only through Edit in AddToOpenedTemplates and RemoveFromOpenedTemplates, so
		/// subscribers from ConnectToOpenedTemplates get each add or remove as a change set.
		/// </summary>
		readonly SourceList<TaggingTemplateViewModel> _openTemplates = new SourceList<TaggingTemplateViewModel>();

		/// <summary>
		/// Cap on LastOpenedTemplateInfos once SaveOpenedTemplateInfoAsync has inserted its entry.
		/// </summary>
		private const int OpenedTemplateInfosListSize = 20;

		public async Task LoadTemplatesAsync()
		{
			await taggingTemplateRepository.LoadTeamTemplates();
		}

		public void Clear()
		{
			taggingTemplateRepository.Clear();
		}

		public IObservable<IChangeSet<TaggingTemplateRowViewModel, string>> ConnectToTemplateRows()
		{
			return taggingTemplateRepository.Connect();
		}

		public IObservable<IChangeSet<TaggingTemplateViewModel>> ConnectToOpenedTemplates()
		{
			return _openTemplates.Connect();
		}

		public void AddToOpenedTemplates(TaggingTemplateViewModel template)
		{
			_openTemplates.Edit(list => list.Add(template));
		}

		public void RemoveFromOpenedTemplates(TaggingTemplateViewModel template)
		{
			_openTemplates.Edit(list => list.Remove(template));
		}

		public OpenedTemplateInfo? GetOpenedTemplateInfo(string templateId)
		{
			// Returns null both when no list has been stored yet and when the template has no
			// entry.
			return userConfigurationService.Options.Current.TaggingOptions.LastOpenedTemplateInfos?.FirstOrDefault(i => i.TemplateId == templateId);
		}

		public async Task SaveOpenedTemplateInfoAsync(OpenedTemplateInfo templateInfo)
		{
			userConfigurationService.Options.Current.Update(x =>
			{
				// The stored options may have no list yet, so it is created on the first save.
				x.LastOpenedTemplateInfos ??= [];

				// Matched on TemplateId before the count is taken, so the trim below counts the
				// list without this template's previous entry.
				x.LastOpenedTemplateInfos.TryRemove(templateInfo, i => i.TemplateId);

				// Room is made for the entry about to be inserted. Example: 20 entries left after
				// the removal gives 20 + 1 - 20 = 1, so the single oldest entry by
				// OpenedOrModified is dropped and the insert brings the count back to 20.
				int itemsToRemove = x.LastOpenedTemplateInfos.Count + 1 - OpenedTemplateInfosListSize;

				if (itemsToRemove > 0)
				{
					// The oldest entries are collected into a separate list first and then removed
					// from LastOpenedTemplateInfos one by one.
					x.LastOpenedTemplateInfos
						.OrderBy(i => i.OpenedOrModified)
						.Take(itemsToRemove)
						.ToList()
						.ForEach(i => x.LastOpenedTemplateInfos.Remove(i));
				}

				// The comparer compares second to first, giving descending OpenedOrModified order,
				// so newer entries sort ahead of older ones.
				x.LastOpenedTemplateInfos.InsertIntoSortedList(templateInfo, Comparer<OpenedTemplateInfo>.Create((first, second) => second.OpenedOrModified.CompareTo(first.OpenedOrModified)));
			});

			// The in-memory update above only takes effect for later sessions once the tagging
			// options are saved.
			await userConfigurationService.SaveTaggingOptions();
		}

		public void AddTemplate(LanvaLix.Config.TaggingTemplate template)
		{
			taggingTemplateRepository.AddTaggingTemplate(template);
		}

		public void OnTemplateSaved(LanvaLix.Config.TaggingTemplate template)
		{
			taggingTemplateRepository.UpdateTaggingTemplate(template);
		}

		/// <summary>
		/// Stores the canvas's shapes as the template's data on the servers. A new template, which
		/// the servers do not hold yet, is created there under its pane's id and listed.
		/// </summary>
		public async Task SaveTemplateAsync(TaggingTemplateViewModel template)
		{
			// The canvas is serialized into memory and decoded as UTF-8, and that string is what
			// the repository stores as the template's Data.
			using var stream = new MemoryStream();
			taggingSerializer.Serialize(stream, template.TaggingCanvas, template.TemplateId, template.Name);
			var data = System.Text.Encoding.UTF8.GetString(stream.ToArray());

			// The lookup decides between creating and updating.
			var savedTemplate = await taggingTemplateRepository.GetTemplate(template.TemplateId);
			if (savedTemplate == null)
			{
				AddTemplate(await taggingTemplateRepository.CreateTemplate(template.TemplateId, template.Name, data));
				return;
			}

			// Only Data is replaced. The other fields of the stored template are kept as fetched.
			savedTemplate.Data = data;
			await taggingTemplateRepository.UpdateTemplate(savedTemplate);

			// The repository's listing is refreshed with the updated template after the server
			// update completes.
			OnTemplateSaved(savedTemplate);
		}

		public async Task RenameTemplateAsync(string templateId, string title)
		{
			await taggingTemplateRepository.RenameTemplate(templateId, title);
		}

		public async Task DuplicateTemplateAsync(string templateId)
		{
			await taggingTemplateRepository.DuplicateTemplate(templateId);
		}

		public async Task DuplicateTemplateAsAndOpenAsync(string templateId, string newTemplateTitle, PanelPlacement placement)
		{
			// The duplicate's id comes back from the repository and is opened under the caller's
			// title.
			var newTemplateId = await taggingTemplateRepository.DuplicateTemplate(templateId, newTemplateTitle);
			OpenTemplate(newTemplateId, newTemplateTitle, placement);
		}

		public async Task ImportAndOpenTemplate(string fileName)
		{
			var template = await ImportTemplateFromFileAsync(fileName);

			// A null import result means nothing is added to the listing or opened.
			if (template == null)
				return;

			AddTemplate(template);

			OpenTemplate(template.Id, template.Title, PanelPlacement.FloatingWindow);
		}

		public async Task<LanvaLix.Config.TaggingTemplate?> ImportTemplateFromFileAsync(string fileName)
		{
			return await taggingTemplateRepository.ImportTemplateFromFile(fileName);
		}

		public async Task DeleteTemplatesAsync(IEnumerable<TaggingTemplateRowViewModel> templates)
		{
			// Declining here cancels the whole deletion.
			if (!await dialogService.ConfirmDialogAsync(Strings.DeleteTemplatesConfirmTitle, Strings.DeleteTemplatesConfirmMessage))
				return;

			var templatesList = templates.ToList();

			// Templates with a null Owner also fall into this list, because a null id never equals
			// the current user id.
			List<string> templateOwnedByOtherUsers = templatesList
				.Where(x => x.DocumentRef.Owner?.Id != userContext.Current.UserId)
				.Select(x => x.Title)
				.ToList();

			if (templateOwnedByOtherUsers.Any())
			{
				// Plural suffix for the message. Two foreign templates give "s", one gives an
				// empty string.
				string s = templateOwnedByOtherUsers.Count > 1 ? "s" : string.Empty;
				string ofOtherCreatorsMessage = string.Format(Strings.DeleteTemplatesOfOtherCreatorsConfirmMessage_Format, s, string.Join(Environment.NewLine, templateOwnedByOtherUsers));

				// A second refusal cancels the deletion of every selected template, including the
				// user's own.
				if (!await dialogService.ConfirmDialogAsync(Strings.DeleteTemplatesConfirmTitle, ofOtherCreatorsMessage))
					return;
			}

			var templateIds = templatesList
				.Select(x => x.DocumentRef.Id)
				.ToArray();

			// All selected ids are deleted in one repository call.
			await taggingTemplateRepository.DeleteTemplate(templateIds);

			// The same ids are sent with CloseTaggingPaneEvent once the deletion has completed.
			eventManager.Raise<CloseTaggingPaneEvent, CloseTaggingPaneEventArgs>(new CloseTaggingPaneEventArgs(templatesList.Select(t => t.DocumentRef.Id)));
		}

		public async Task ExportTemplateToFileAsync(TaggingTemplateViewModel template, string fileFullName)
		{
			// Uses the open template's in-memory canvas, so the current shapes are exported rather
			// than the stored data.
			await ExportToFileAsync(fileFullName, template.TaggingCanvas.BackgroundColor, template.TaggingCanvas.IsDisplayHotkeyEnabled, template.TaggingCanvas.Shapes);
		}

		public async Task ExportTemplateToFileAsync(TaggingTemplateRowViewModel row)
		{
			var file = await GetExportFileAsync(row);
			// A null file from the save dialog ends the export without writing anything.
			if (file == null)
				return;

			await ExportTemplateToFileAsync(row, file.FullName);
		}

		public async Task ExportTemplateToFileAsync(TaggingTemplateRowViewModel row, string fileFullName)
		{
			// Reads the stored template by id, so unsaved changes in an open pane are not
			// included.
			var taggingCanvasModel = await GetTaggingCanvasModelForExportAsync(row);
			await ExportToFileAsync(fileFullName, taggingCanvasModel.BackgroundColor, taggingCanvasModel.IsDisplayHotkeyEnabled, taggingCanvasModel.Shapes);
		}

		public async Task ExportTemplatesToFilesAsync(IEnumerable<TaggingTemplateRowViewModel> rows)
		{
			var templates = rows.ToList();
			if (templates.Count == 0)
				return;

			// A single template goes through the save-file dialog, while several go through a
			// folder dialog.
			if (templates.Count == 1)
			{
				await ExportTemplateToFileAsync(templates[0]);
				return;
			}

			var exportDirectory = await GetExportDirectoryAsync();
			// A blank folder result ends the export.
			if (string.IsNullOrWhiteSpace(exportDirectory))
				return;

			await ExportTemplatesToFilesAsync(templates, exportDirectory);
		}

		public async Task ExportTemplatesToFilesAsync(
			IEnumerable<TaggingTemplateRowViewModel> rows,
			string exportDirectory,
			Action<TaggingTemplateExportProgress>? progress = null)
		{
			var templates = rows.ToList();
			if (templates.Count == 0)
				return;

			// Unlike the dialog overload above, a blank directory here is a caller error rather
			// than a cancellation.
			if (string.IsNullOrWhiteSpace(exportDirectory))
				throw new ArgumentException("Export directory cannot be empty.", nameof(exportDirectory));

			fileSystemHelper.DirectoryEnsureExists(exportDirectory);

			var exportExceptions = new List<Exception>();

			for (int i = 0; i < templates.Count; i++)
			{
				var template = templates[i];
				try
				{
					// Progress is reported before and after each file. With 3 templates, the
					// second one reports (1, 3, title) and then (2, 3, title).
					progress?.Invoke(new TaggingTemplateExportProgress(i, templates.Count, template.Title));

					var defaultFileName = GetDefaultFileName(template.Title);
					// Each default name is checked with GetUniqueFileName against the export
					// directory, so templates with equal titles are not given the same path.
					var uniqueFileName = fileSystemHelper.GetUniqueFileName(exportDirectory, defaultFileName);

					await ExportTemplateToFileAsync(template, uniqueFileName);

					progress?.Invoke(new TaggingTemplateExportProgress(i + 1, templates.Count, template.Title));
				}
				catch (Exception ex)
				{
					// A failure is wrapped with the template's title and the loop moves on to the
					// next template.
					exportExceptions.Add(new InvalidOperationException($"Unable to export template '{template.Title}'.", ex));
				}
			}

			if (exportExceptions.Count > 0)
			{
				// Thrown only after every template has been tried, so files that were exported
				// successfully stay on disk.
				throw new AggregateException(exportExceptions);
			}
		}

		public async Task<FileInfo?> GetExportFileAsync(TaggingTemplateViewModel template)
		{
			// Unlike the row overload, this passes the template's ParentDialogViewModel to the
			// dialog.
			return await dialogService.SaveFileDialogAsync("Templates(*.ssttmpl;*.xml)|*.ssttmpl;*.xml", GetDefaultFileName(template.Name), storageLocator.GetTaggingUserDirectory(userContext.Current), ExportTaggingTemplate.TaggingTemplateFileExtension, template.ParentDialogViewModel);
		}

		public async Task<FileInfo?> GetExportFileAsync(TaggingTemplateRowViewModel row)
		{
			return await dialogService.SaveFileDialogAsync("Templates(*.ssttmpl;*.xml)|*.ssttmpl;*.xml", GetDefaultFileName(row.Title), storageLocator.GetTaggingUserDirectory(userContext.Current), ExportTaggingTemplate.TaggingTemplateFileExtension);
		}

		public async Task<string?> GetExportDirectoryAsync()
		{
			// The folder dialog starts in the current user's tagging directory.
			return await dialogService.OpenFolderDialogAsync(storageLocator.GetTaggingUserDirectory(userContext.Current));
		}

		private async Task<TaggingCanvasModel> GetTaggingCanvasModelForExportAsync(TaggingTemplateRowViewModel row)
		{
			var template = await taggingTemplateRepository.GetTemplate(row.DocumentRef.Id);
			if (template == null)
			{
				// Inside batch export, this and the exception below are caught and added to the
				// AggregateException.
				throw new InvalidOperationException($"Tagging template '{row.Title}' was not found.");
			}

			var taggingCanvasModel = await taggingDeserializer.Deserialize(template.Data);
			if (taggingCanvasModel == null)
			{
				throw new InvalidOperationException($"Tagging template '{row.Title}' could not be deserialized.");
			}

			return taggingCanvasModel;
		}

		private async Task ExportToFileAsync(string fileFullName, SkiaSharp.SKColor backgroundColor, bool isDisplayHotkeyEnabled, IEnumerable<IShape> shapes)
		{
			// The exported file gets a fresh GUID id, not the template's stored id.
			var taggingElementId = Guid.NewGuid().ToString();

			// The title is taken from the file name. For example, "Exports/Goals.ssttmpl" gives
			// "Goals".
			var taggingElementTitle = Path.GetFileNameWithoutExtension(fileFullName);

			using Stream fileStream = fileSystemHelper.CreateFileStream(fileFullName, FileMode.Create, FileAccess.Write, FileShare.None);

			var taggingElement = new TaggingCanvasModel(taggingElementId, taggingElementTitle, backgroundColor, isDisplayHotkeyEnabled, shapes);
			taggingSerializer.Serialize(fileStream, taggingElement, taggingElement.Id, taggingElement.Title);

			// Flushed before the using declaration disposes the stream at the end of the method.
			await fileStream.FlushAsync();
		}

		private string GetDefaultFileName(string title)
		{
			// Falls back to "Untitled" when the title yields no valid file name, so an empty title
			// gives "Untitled" plus the template extension.
			return $"{fileSystemHelper.GetValidFileName(title).OrDefaultIfNullOrEmpty("Untitled")}{ExportTaggingTemplate.TaggingTemplateFileExtension}";
		}

		public void FocusOrOpenTemplate(LanvaLix.Config.TaggingTemplateRef taggingTemplateRef,
			PanelPlacement placement = PanelPlacement.Auto)
		{
			// An open pane is focused rather than opened a second time.
			if (OpenTemplates.Any(x => x.TemplateId == taggingTemplateRef.Id))
				FocusOpenedTemplate(taggingTemplateRef.Id);
			else
				OpenTemplate(taggingTemplateRef.Id, taggingTemplateRef.Title, placement);
		}

		public void OpenTemplate(string templateId, string templateName, PanelPlacement placement)
		{
			TaggingTemplateOpenRequestEventArgs args = new(templateId, templateName, placement);
			// No pane is created here. The handler of TaggingTemplateOpenRequestEvent has to act
			// on the request.
			eventManager.Raise<TaggingTemplateOpenRequestEvent, TaggingTemplateOpenRequestEventArgs>(args);
		}

		public async Task SetTemplateIsSystem(TaggingTemplateRowViewModel template, bool isSystem)
		{
			// The same dialog title is used in both directions, with the message chosen by
			// isSystem.
			if (!await dialogService.ConfirmDialogAsync(Strings.PublishTemplateTitle, isSystem ? Strings.PublishTemplateMessage : Strings.UnpublishTemplateMessage))
				return;

			await taggingTemplateRepository.SetTemplateIsSystem(template.DocumentRef.Id, isSystem);
		}

		public void FocusOpenedTemplate(string templateId)
		{
			// A template that is not open is ignored and no event is raised.
			if (OpenTemplates.Any(x => x.TemplateId == templateId))
			{
				TaggingTemplateFocusRequestEventArgs args = new(templateId);
				eventManager.Raise<TaggingTemplateFocusRequestEvent, TaggingTemplateFocusRequestEventArgs>(args);
			}
		}

		public string GetIconResourceNameFor(string templateId)
		{
			// A null repository answer is treated as a non-system template.
			return GetIconResourceNameFor(taggingTemplateRepository.GetIsSystemTemplate(templateId) ?? false);
		}
        
		public static string GetIconResourceNameFor(bool isSystem)
		{
			return isSystem ? "TagSynergy" : "Tag";
		}
	}
}
