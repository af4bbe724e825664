/*
 * A dialog view model for deleting published timelines. It sets the dialog title from the string
 * resources and exposes an IsUnpublishEnabled flag that a bound view can read or change.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs
{
    public partial class DeletePublishedTimelineDialogViewModel : DialogViewModel
    {
        #region Generated Reactive Fields

        /// <summary>
        /// The [Reactive] attribute has the source generator add change notification to this
        /// property, which starts as true.
        /// </summary>
        [Reactive]
        public partial bool IsUnpublishEnabled { get; set; } = true;
        #endregion

        public DeletePublishedTimelineDialogViewModel(
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker)
            : base(infrastructureBroker, appBroker)
        {
            Title = Strings.DeletePublishedTimelinesHeader;
        }
    }
}
