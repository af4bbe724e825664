/*
 * Inserts slides into a content panel and builds clip rows in bulk. An import dialog is shown, and
 * one image slide is inserted for each chosen file at consecutive positions; the first new slide
 * is then cued. Row model-change events are wired into the panel's handlers. IsAddSlideInProgress
 * stays set for the whole dialog-and-insert flow and is cleared even when that flow throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData.Kernel;
using Pelberia.Client.Telemetry;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Telemetry;

namespace Pelberia.Editor.ViewModel.Panels
{
	public abstract partial class ContentPanelBaseViewModel : EditDataPanelBaseViewModel<CustomerClipRowBaseViewModel>, IEditViewSearchPanelViewModel, ISearchPanelFilterHost, IComponentWithParentDialog
	{
		/// <summary>
		/// The caller owns the returned disposable, and disposing it detaches both handlers from
		/// the row.
		/// </summary>
		private CompositeDisposable WireModelChanges(CustomerClipRowBaseViewModel model)
		{
			var disposable = new CompositeDisposable();

			Observable.FromEvent<Action<CustomerClipState>, CustomerClipState>(
				  h => model.ModelChanged += h,
				  h => model.ModelChanged -= h)
			  .Subscribe(OnModelChanged)
			  .DisposeWith(disposable);

			Observable.FromEvent<Action<CustomerClipState>, CustomerClipState>(
				  h => model.TextOverlayModelChanged += h,
				  h => model.TextOverlayModelChanged -= h)
			  .Subscribe(OnTextOverlayModelChanged)
			  .DisposeWith(disposable);

			return disposable;
		}

		private void WarnAboutCustomClipNotYetPersisted()
		{
			var playlistModes = PlaylistType.OpeningModes;
			// HasFlag selects the full-game message whenever that flag is present, even when it is
			// combined with other modes.
			var message = playlistModes.HasFlag(PlaylistOpeningModes.FullGame)
				? Strings.EmailShareCustomTransientFullGameEditMessage
				: Strings.EmailShareCustomTransientEditMessage;

			DialogService.MessageBox(Strings.InformationTitle, message);
		}

		protected readonly record struct ClipPasteTarget(InsertPosition Position, string NewGroupTitle = null);

		private async Task InsertSlidesAsync(bool isGroup, IEnumerable<string> presetFileNames, InsertPosition index)
		{
			IsAddSlideInProgress = true;
			try
			{
				// The duration comes from the stored option for single or grouping slides, and the
				// second and fourth arguments also differ by that choice.
				var options = new ImportSlideDialogOptions(Options.Current.SlideOptions.GetDuration(isGroup),
					!isGroup ? 1UL : 0UL,
					true,
					!isGroup ? "Add Image Slides" : "Add Grouping Image Slides");

				var dialogVM = DialogService.Container.CreateInstance<ImportSlideDialogViewModel>(options);

				// The parent is assigned before initialization and navigation, so the dialog is
				// linked to the current view from the start.
				dialogVM.Parent = DialogService.GetCurrentNavigationItem()?.ViewModel;
				await dialogVM.InitializeAsync(presetFileNames);
				var dialog = await DialogService.NavigateToAsync(dialogVM);

				if (dialog.Accepted)
				{
					using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.AddSlides);
					activity?.SetTag(Keys.Properties.Description, !isGroup ? "Image Slide" : "Grouping Image Slide");

					try
					{
						// The duration is saved before any slide is inserted, so it persists even
						// if an insertion then fails.
						await SaveSlideDurationAsync(dialog.Duration, isGroup);

						using (Busy.Begin("Inserting image slide"))
						{
							var slides = dialog.GetImageFileInfos().ToList();
							activity?.SetTag(Keys.Properties.ItemsCount, slides.Count);

							SlideRowViewModel? firstSlide = null;
							foreach (var file in slides)
							{
								var slide = await InsertImageSlide(index, dialog, file, isGroup);
								if (firstSlide is null)
								{
									firstSlide = slide;
								}
								// Each following slide goes after the previous one's effective
								// position, so files keep their dialog order as one contiguous
								// run.
								index = InsertPosition.After(index.EffectivePosition);
							}

							// If the dialog returned no files, firstSlide is still null here.
							CueClip(firstSlide, CuePosition.Start);
						}

						activity?.SetStatus(ActivityStatusCode.Ok);
					}
					catch (Exception e)
					{
						activity?.EnrichFromException(e, "Failed to add image slide(s)");
						// The exception is rethrown after being recorded, and the finally block
						// below still runs.
						throw;
					}
					finally
					{
						// The file cache is cleared only for an accepted dialog, whether the
						// insertion succeeded or failed.
						dialog.CleanUpFilesCache();
					}
				}
			}
			finally
			{
				IsAddSlideInProgress = false;
			}
		}

		protected async Task<IEnumerable<CustomerClipRowBaseViewModel>> CreateRowsAsync(InsertPosition index, AutoTitleEditResult result, bool isGroup, bool select = true)
		{
			var models = new List<CustomerClipRowBaseViewModel>();
			// When Copies is zero, no rows are created, but AddRows is still called with an empty
			// array.
			for (var i = 0; i < result.Copies; i++)
			{
				var item = CreateRow(index, result.ContentTitle.ValueOrDefault(), result.Description.ValueOrDefault(), isGroup);
				// The overlay template and duration apply only to slide rows; other rows get only
				// the title and description.
				if (result.SlideLayoutTemplateJson.HasValue && item is SlideRowViewModel)
					item.TextOverlayJson = result.SlideLayoutTemplateJson.Value;
				if (result.Duration.HasValue && item is SlideRowViewModel slide)
					slide.Duration = result.Duration.Value;

				models.Add(item);
			}

			// All copies are added in one call at the same index, after every row has been built.
			await AddRows(index, select, models.ToArray());

			return models;
		}
	}
}
