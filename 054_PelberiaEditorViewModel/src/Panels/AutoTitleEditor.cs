/*
 * Opens an injected edit dialog with values taken from one or more playlist rows, then writes the
 * dialog's answer back onto those same row objects and returns them. Each public Edit method
 * builds an AutoTitleEditParam and awaits the callback with a caption from Strings. It then maps
 * the Optional result to the updated rows, using the null given to Reduce as the fallback when the
 * dialog yields no value. When a slide row gets a layout template, its overlay JSON is merged and
 * a TextOverlaySubtitleUpdatedEvent is raised through the event manager so listeners can redraw
 * it. TryExecuteFirstMatchingRule is a static helper that runs the first applicable rule from a
 * sequence.
 */
#pragma warning disable CS0169, CS0414, CS0219 // Disable unused field, assigned but never used and assigned but its value is never used warnings
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DynamicData.Kernel;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Services;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class AutoTitleEditor
    {
        /// <summary>
        /// Dialog callback taking the edit parameters, a caption and a flag that every call here
        /// passes as false; it returns an Optional result.
        /// </summary>
        private readonly Func<AutoTitleEditParam, string, bool, Task<Optional<AutoTitleEditResult>>> _showAutoTitleDialog;
        private readonly IEventManager _eventManager;

        public AutoTitleEditor(
            Func<AutoTitleEditParam, string, bool, Task<Optional<AutoTitleEditResult>>> showAutoTitleDialog,
            IEventManager eventManager)
        {
            _showAutoTitleDialog = showAutoTitleDialog;
            _eventManager = eventManager;
        }

        /// <summary>
        /// Attempts to execute the first auto title editing rule that matches and returns the updated row view models.
        /// </summary>
        public static async Task<IEnumerable<CustomerClipRowBaseViewModel>?> TryExecuteFirstMatchingRule(
            IEnumerable<AutoTitleEditingRule> rules)
        {
            // Rules are checked in sequence order, and only the first one whose CanExecute is true
            // runs. Its TryExecute result is returned as is, even null, and later rules are not
            // tried.
            foreach (var rule in rules)
            {
                if (rule.CanExecute())
                {
                    return await rule.TryExecute();
                }
            }
            // Reached when the sequence is empty or no rule can execute.
            return null;
        }

#pragma warning disable S1172 // Remove this unused method parameter.
        public async Task<IEnumerable<CustomerClipRowBaseViewModel>?> EditGroup(SlideRowViewModel slideRowViewModel)
#pragma warning restore S1172 // Remove this unused method parameter.
        {
            // EditGroup and EditSlide differ only in the first flag given to CreateForSlide (true
            // here, false in EditSlide) and in the dialog caption.
            var result = await _showAutoTitleDialog(AutoTitleEditParam.CreateForSlide(slideRowViewModel.Title, slideRowViewModel.Comments, slideRowViewModel.Duration, true, true, false), Strings.EditGroup, false);
            return result
                .Map(r => new[] { (CustomerClipRowBaseViewModel)PopulateSlideRow(slideRowViewModel, r) }.AsEnumerable())
                .Reduce((IEnumerable<CustomerClipRowBaseViewModel>)null!);
        }

        public async Task<IEnumerable<CustomerClipRowBaseViewModel>?> EditSlide(SlideRowViewModel slideRowViewModel)
        {
            var result = await _showAutoTitleDialog(AutoTitleEditParam.CreateForSlide(slideRowViewModel.Title, slideRowViewModel.Comments, slideRowViewModel.Duration, false, true, false), Strings.EditSlide, false);
            return result
                .Map(r => new[] { (CustomerClipRowBaseViewModel)PopulateSlideRow(slideRowViewModel, r) }.AsEnumerable())
                .Reduce((IEnumerable<CustomerClipRowBaseViewModel>)null!);
        }

        public async Task<IEnumerable<CustomerClipRowBaseViewModel>?> EditClip(CustomerClipRowBaseViewModel customerRow)
        {
            // Clip rows send their SimpleTextOverlay instead of a duration, and PopulateRow is
            // used, so no duration is written back.
            var result = await _showAutoTitleDialog(AutoTitleEditParam.CreateForClip((customerRow.Title), customerRow.Comments, customerRow.SimpleTextOverlay), Strings.EditClip, false);
            return result
                .Map(r => new[] { PopulateRow(customerRow, r) }.AsEnumerable())
                .Reduce((IEnumerable<CustomerClipRowBaseViewModel>)null!);
        }

        public async Task<IEnumerable<CustomerClipRowBaseViewModel>?> EditMultipleItems(
            CustomerClipRowBaseViewModel[] customerRows)
        {
            // Picks the first non-null Duration among the rows. For example, durations null, 5, 3
            // give 5, and all-null or an empty array gives null.
            var continousDurations = customerRows.Select(x => x.Duration).FirstOrDefault(x => x != null);
            // All returns true on an empty array, so an empty selection counts as all slides and
            // all groups. allGroups can only be true when allSlides is.
            var allSlides = customerRows.All(c => c.IsSlide);
            var allGroups = customerRows.All(c => c.IsSlide && c.IsGroup);
            var result = await _showAutoTitleDialog(
                AutoTitleEditParam.CreateForMultipleItems(allSlides, continousDurations, allGroups,!allSlides, allSlides),
                Strings.BulkEdit, false);
            return result
                .Map(r => PopulateMultipleRows(customerRows, r))
                .Reduce((List<CustomerClipRowBaseViewModel>)null!);
        }

        /// <summary>
        /// Rows are changed in place, and the returned list holds the same objects in input order.
        /// </summary>
        private List<CustomerClipRowBaseViewModel> PopulateMultipleRows(
            CustomerClipRowBaseViewModel[] customerRows,
            AutoTitleEditResult result)
        {
            return customerRows.Select(customerRow => PopulateFromMultipleRows(customerRow, result)).ToList();
        }

        private CustomerClipRowBaseViewModel PopulateFromMultipleRows(CustomerClipRowBaseViewModel customerRow, AutoTitleEditResult result)
        {
            // The bulk path writes only the fields the dialog returned a value for, so absent
            // fields keep each row's current value.
            if (result.ContentTitle.HasValue)
                customerRow.Title = result.ContentTitle.Value;

            if (result.Description.HasValue)
                customerRow.Comments = result.Description.Value;

            // Don't apply to graphic layout slides :/
            if (result.SimpleTextOverlay.HasValue && customerRow is not SlideRowViewModel)
                customerRow.SimpleTextOverlay = result.SimpleTextOverlay.Value;

            // Template JSON is merged into the row's existing overlay JSON through
            // MergeImagePathsById, and only for slide rows, before the refresh event is raised.
            if (result.SlideLayoutTemplateJson.HasValue && customerRow is SlideRowViewModel)
            {
                customerRow.TextOverlayJson = SlideLayoutTemplateJsonImagePathMerger.MergeImagePathsById(
                    customerRow.TextOverlayJson, result.SlideLayoutTemplateJson.Value);
                RefreshCurrentSlideOverlay(customerRow);
            }

            // Group slides always take the returned duration, even 0. Other slides take it only
            // when it is above 0, so a result of 0 leaves a normal slide's duration unchanged.
            if (result.Duration.HasValue && customerRow is SlideRowViewModel slideRow)
            {
                // An accurate duration is required for linked (group) slides
                // Also set the duration if specified explicitly
                if(slideRow.IsGroup || result.Duration.Value > 0)
                    slideRow.Duration = result.Duration.Value;
            }
            return customerRow;
        }

        private CustomerClipRowBaseViewModel PopulateRow(CustomerClipRowBaseViewModel slideRowViewModel, AutoTitleEditResult result)
        {
            // Unlike the bulk path, a missing ContentTitle or Description overwrites the row's
            // value with the default rather than keeping it.
            slideRowViewModel.Title = result.ContentTitle.ValueOrDefault();
            slideRowViewModel.Comments = result.Description.ValueOrDefault();
            if (result.SlideLayoutTemplateJson.HasValue && slideRowViewModel is SlideRowViewModel)
            {
                slideRowViewModel.TextOverlayJson = SlideLayoutTemplateJsonImagePathMerger.MergeImagePathsById(
                    slideRowViewModel.TextOverlayJson, result.SlideLayoutTemplateJson.Value);
                RefreshCurrentSlideOverlay(slideRowViewModel);
            }
            if (result.SimpleTextOverlay.HasValue)
                slideRowViewModel.SimpleTextOverlay = result.SimpleTextOverlay.Value;
            return slideRowViewModel;
        }

        private SlideRowViewModel PopulateSlideRow(SlideRowViewModel slideRowViewModel, AutoTitleEditResult result)
        {
            PopulateRow(slideRowViewModel, result);
            // Any returned duration is applied here, including 0, because there is no group or
            // positive check as in PopulateFromMultipleRows.
            if (result.Duration.HasValue)
                slideRowViewModel.Duration = result.Duration.Value;
            return slideRowViewModel;
        }

        private void RefreshCurrentSlideOverlay(CustomerClipRowBaseViewModel row)
        {
            // The changed row is sent as Content so that subscribers can refresh the overlay for
            // that specific row.
            _eventManager.Raise<TextOverlaySubtitleUpdatedEvent, TextOverlaySubtitleUpdatedEventArgs>(new TextOverlaySubtitleUpdatedEventArgs
            {
                Content = row
            });
        }

    }
}
#pragma warning restore CS0169, CS0414, CS0219 // Restore unused field, assigned but never used and assigned but its value is never used warnings
