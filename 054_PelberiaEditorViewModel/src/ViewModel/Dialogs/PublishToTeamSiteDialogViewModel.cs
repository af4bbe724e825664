/*
 * Backs a publish dialog for an edit. The constructor copies the caller's tuple into bindable
 * properties, snapshots the seasons, preselects the first one and registers two validation rules.
 * The name, site display, event date and season stay editable, while the id and the published flag
 * are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs
{
    public sealed partial class PublishToTeamSiteDialogViewModel : DialogValidationViewModel
    {
        public PublishToTeamSiteDialogViewModel(
            InfrastructureBroker infrastructureBroker, 
            AppBroker appBroker,
            bool isPublished,
            (string EditId, string EditName, string SiteDisplay, DateTime DefaultEventDate, IEnumerable<Season> Seasons) inputModel) : base(infrastructureBroker, appBroker)
        {
            Title = "Publish Edit";

            EditId = inputModel.EditId;
            EditName = inputModel.EditName;
            SiteDisplay = inputModel.SiteDisplay;
            EventDate = inputModel.DefaultEventDate;
            // The sequence is copied into a list once, so the first-season lookup and later reads
            // see the same items. A null sequence throws here.
            Seasons = inputModel.Seasons.ToList();
            // This is null when no seasons are passed in.
            SelectedSeason = Seasons.FirstOrDefault();
            IsPublished = isPublished;

            this.ValidationRule(o => o.EditName, name => !string.IsNullOrWhiteSpace(name), "Edit Name is required");
            // IsEventDateValid starts false and nothing in this class sets it, so this rule fails
            // until something else sets it to true.
            this.ValidationRule(o => o.IsEventDateValid, isValid => isValid, "Valid date is required");
        }

        public string EditId { get; }
        public bool IsPublished { get; }

        /// <summary>
        /// The bounds run from 1900-01-01 through 2199-12-31.
        /// </summary>
        public static readonly DateTime EventMinDate = new DateTime(1900, 1, 1);
        public static readonly DateTime EventMaxDate = new DateTime(2199, 12, 31);

        public List<Season> Seasons { get; }

        [Reactive]
        public partial Season SelectedSeason { get; set; }

        [Reactive]
        public partial string EditName { get; set; }

        [Reactive]
        public partial string SiteDisplay { get; set; }

        [Reactive]
        public partial DateTime? EventDate { get; set; }

        [Reactive]
        public partial bool IsEventDateValid { get; set; }
    }
}
