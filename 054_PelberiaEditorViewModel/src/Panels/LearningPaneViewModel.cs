/*
 * Sets up a panel titled "What's New" with its header bar hidden and a single Close context-menu
 * entry bound to the base close-by-user command. Its descriptor holds the placement, a hash-based
 * Id and a new PlaylistType. Activation runs the base logic first, then raises the
 * active-panel-changed event.
 */
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Panels
{
    public sealed class LearningPaneViewModel : PanelBaseViewModel
    {
        public override IEnumerable<ContextMenuItemViewModel> ContextMenuItems
        {
            get
            {
                yield return new ContextMenuItemViewModel(
                    "Close",
                    CloseByUserCommand);
            }
        }

        public LearningPaneViewModel(
            PanelPlacement placement,
            AppBroker appBroker,
            InfrastructureBroker infrastructureBroker)
            : base(placement, appBroker, infrastructureBroker)
        {
            Header.Title = "What's New";
            IsHeaderBarVisible = false;
        }

        public override PanelDescriptor GetDescriptor()
        {
            // Id comes from PanelId.GetHashCode, so panels with equal PanelId values get the same
            // Id.
            return new PanelDescriptor(Placement)
            {
                Id = PanelId.GetHashCode(),
                PlaylistType = new PlaylistType()
            };
        }

        public override void Activate()
        {
            base.Activate();
            RaiseActivePanelChangedEvent(false);
        }
    }
}
