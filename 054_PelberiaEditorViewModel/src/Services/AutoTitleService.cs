/*
 * Opens the auto-title dialog for a content item and writes its answers back onto a single editor
 * row. ShowAutoTitleDialog passes the edit parameters and the injected services to an
 * AutoTitleDialogViewModel. It turns an accepted dialog into an AutoTitleEditResult and records
 * the chosen slide layout template as recent. A cancelled dialog yields an empty result.
 * TryAutoTile builds the parameters from a row, calls ShowAutoTitleDialog and applies any result
 * to that row, optionally to a clone that replaces it in the caller's array.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels;
using DynamicData.Kernel;
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services
{
    /// <summary>
    ///     AutoTitle service
    /// </summary>
    public class AutoTitleService : IAutoTitleService
    {
        /// <summary>
        /// These services are not used here directly; they are passed on to each dialog view model.
        /// </summary>
        private readonly AppBroker _appBroker;
        private readonly InfrastructureBroker _infrastructureBroker;
        private readonly ISlideLayoutTemplatesRepository _slideLayoutTemplatesRepository;
        private readonly ISlideLayoutThumbnailImageService _thumbnailImageService;

        public AutoTitleService(AppBroker appBroker, InfrastructureBroker infrastructureBroker, ISlideLayoutTemplatesRepository slideLayoutTemplatesRepository, ISlideLayoutThumbnailImageService thumbnailImageService)
        {
            _appBroker = appBroker;
            _infrastructureBroker = infrastructureBroker;
            _slideLayoutTemplatesRepository = slideLayoutTemplatesRepository;
            _thumbnailImageService = thumbnailImageService;
        }

        public async Task<Optional<AutoTitleEditResult>> ShowAutoTitleDialog(AutoTitleEditParam autoTitleParam, string dialogTitle, bool showCopies)
        {
            var autoTitle = await _infrastructureBroker.DialogService.NavigateToAsync(new AutoTitleDialogViewModel(
                _infrastructureBroker,
                _appBroker,
                _slideLayoutTemplatesRepository,
                _thumbnailImageService,
                autoTitleParam.ContentTitle,
                autoTitleParam.Description,
                autoTitleParam.Duration,
                autoTitleParam.RangeDurationMin,
                autoTitleParam.ShowDuration,
                dialogTitle,
                showCopies,
                autoTitleParam.SimpleTextOverlay,
                autoTitleParam.ShowSimpleTextOverlay,
                autoTitleParam.IsMultipleItems,
                autoTitleParam.CanPickSlideLayoutTemplate,
                autoTitleParam.PreselectSlideLayoutTemplate));

            // The result is read first: marking the template as recent rebuilds the template list,
            // which drops the dialog's selection.
            var result = autoTitle.Accepted
                ? AutoTitleEditResult.CreateFromAutoTitleDialog(autoTitle)
                : null;
            // Only an accepted dialog with a selected template updates the recent list, keyed by
            // the template item's SlideId.
            if (autoTitle.Accepted && autoTitle.SelectedSlideLayoutTemplate != null)
            {
                // Awaiting this before returning means the recent list is updated by the time the
                // caller receives the result.
                await _slideLayoutTemplatesRepository.MarkAsRecent(autoTitle.SelectedSlideLayoutTemplate.SlideLayoutTemplateItem.SlideId);
            }
            return result;
        }

        public async Task<bool> TryAutoTile(CustomerClipRowBaseViewModel[] rows, bool cloneBeforeEdit = false)
        {
            // A null array, an empty array or several rows return true without opening the dialog.
            if (rows == null || rows.Length != 1)
            {
                // Only a single item is supported
                return true;
            }

            var row = rows[0];

            // Slides pass duration and the group flag, with two further false flags. Clips pass
            // their simple text overlay instead.
            var autoTitleParam = row.IsSlide
                ? AutoTitleEditParam.CreateForSlide(row.Title, row.Comments, row.Duration, row.IsGroup, false, false)
                : AutoTitleEditParam.CreateForClip(row.Title, row.Comments, row.SimpleTextOverlay);

            // No dialog title is given and copies are hidden.
            var result = await ShowAutoTitleDialog(autoTitleParam, dialogTitle: null, false);

            // The lambda runs only for an accepted result and yields true. Reduce(false) makes a
            // cancelled dialog return false.
            return result.Map(result =>
            {
                // The clone is written back into rows[0], so the caller sees the edited copy and
                // the original row is left unchanged.
                if (cloneBeforeEdit)
                {
                    row = row.CloneForCustomEdit();
                    rows[0] = row;
                }
                row.Title = result.ContentTitle.ValueOrDefault();
                row.Comments = result.Description.ValueOrDefault();

                // Template JSON is applied only to slides. A clip row ignores it even when a
                // template was returned.
                if (result.SlideLayoutTemplateJson.HasValue && row.IsSlide)
                {
                    row.TextOverlayJson = SlideLayoutTemplateJsonImagePathMerger.MergeImagePathsById(row.TextOverlayJson, result.SlideLayoutTemplateJson.Value);
                    // The event carries the updated row so listeners can react to its changed
                    // overlay.
                    _infrastructureBroker.EventManager.Raise<TextOverlaySubtitleUpdatedEvent, TextOverlaySubtitleUpdatedEventArgs>(new TextOverlaySubtitleUpdatedEventArgs { Content = row });
                }

                // The overlay is overwritten only when the result carries one. Otherwise the row
                // keeps its current value.
                result.SimpleTextOverlay.Match(x => row.SimpleTextOverlay = x, () => { });

                return true;
            }).Reduce(false);
        }
    }
}
