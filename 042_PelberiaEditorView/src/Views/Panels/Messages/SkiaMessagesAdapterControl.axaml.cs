/*
 * Lets every row in the panel's item list open one shared flyout, and places that flyout beside
 * the selected incident. Whenever a row's message notifier fires, FakeButton takes that row as its
 * data context and shows its flyout. The row subscriptions are rebuilt on each data context
 * change. The placement callback anchors the popup below the selected incident's frame, translated
 * from this control into the visual root's coordinates.
 */
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Avalonia.Markup.Xaml;
namespace Pelberia.Editor.View.Views.Panels.Messages
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reactive.Disposables;

    using global::Avalonia;
    using global::Avalonia.Controls;
    using global::Avalonia.Controls.Primitives.PopupPositioning;
    using global::Avalonia.Markup.Xaml;
    using global::Avalonia.Skia;
    using global::Avalonia.VisualTree;

    using DynamicData;
    using DynamicData.Binding;

    using Pelberia.Client.Skia.Extensions;
    using Pelberia.Controls;
    using Pelberia.Editor.ViewModel.Panels;
    using Pelberia.Themes.Avalonia;

    public partial class SkiaMessagesAdapterControl : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        private IDisposable _subscription;

        private Button FakeButton => this.FindControl<Button>("FakeButton")!;

        public SkiaMessagesAdapterControl()
        {
            this.InitializeComponent();
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            // Drop the previous view model's subscription first, so rows from an old data context
            // can no longer open the flyout.
            _subscription?.Dispose();
            _subscription = null;

            if (this.DataContext is ContentPanelBaseViewModel viewModel)
            {
                // Each row gets its own notifier subscription. DisposeMany disposes it when the
                // row leaves the list or when the whole pipeline is disposed, so removed rows stop
                // triggering the flyout.
                _subscription = viewModel
                    .ItemsProxy
                    .ToObservableChangeSet<ListProxy<CustomerClipRowBaseViewModel>, CustomerClipRowBaseViewModel>()
                    .Transform(item => item.MessageFlyoutOpenNotifier.Subscribe(_ =>
                    {
                        // The data context is set before ShowAt so the flyout content binds to the
                        // row that asked for it, since one button serves every row.
                        this.FakeButton.DataContext = item;
                        FakeButton.Flyout?.ShowAt(this.FakeButton);
                    }))
                    .DisposeMany()
                    .Subscribe();
            }
        }

        public CustomPopupPlacementCallback CustomPopupPlacementCallback => parameters =>
        {
            var rect = GetTranslatedPosition(parameters.Target);

            parameters.AnchorRectangle = rect;
            // Anchor at the incident rectangle's bottom-left corner and grow down and to the
            // right, so the popup opens beneath the incident.
            parameters.Anchor = PopupAnchor.BottomLeft;
            parameters.Gravity = PopupGravity.BottomRight;
        };

        public Rect GetTranslatedPosition(Visual target)
        {
            if (target.GetVisualRoot() is Visual root)
            {
                var incident = GetIncidentViewModel();

                var point = GetIncidentPosition(incident, out var incidentSize);

                if (this.TranslatePoint(point, root) is Point parentPosition)
                {
                    return new Rect(parentPosition, incidentSize);
                }
            }

            // Reached when there is no visual root or the point cannot be translated; a 1x1
            // rectangle at the root origin keeps the anchor non-empty.
            return new Rect(new Point(), new Size(1, 1));
        }

        private Point GetIncidentPosition(Pelberia.Client.Controls.Timeline.IncidentViewModel incident, out Size incidentSize)
        {
            // With no incident selected, the size falls back to 1x1 and the position to this
            // control's origin.
            incidentSize = incident is null ? new Size(1, 1) : new Size(incident.LastAbsoluteFrame.Width, incident.LastAbsoluteFrame.Height);

            if (incident is null)
                return new Point();

            // Takes the location of the incident's last frame as intersected with this control's
            // bounds via IntersectBy, rather than the raw frame origin.
            var location = incident.LastAbsoluteFrame.IntersectBy(this.Bounds.ToSKRect()).Location;
            return new Point(location.X, location.Y);
        }

        private Pelberia.Client.Controls.Timeline.IncidentViewModel GetIncidentViewModel()
        {
            if (this.DataContext is SequencerPanelViewModel sequencerPanelViewModel)
            {
                // Only the first selected item is used, so with several items selected the popup
                // follows the first.
                var item = sequencerPanelViewModel.Bridge.GetSelectedItems().FirstOrDefault();
                return sequencerPanelViewModel.Bridge.GetIncidentForItem(item);
            }
            else if (this.DataContext is TimelinePanelViewModel timelinePanelViewModel)
            {
                var item = timelinePanelViewModel.Bridge.GetSelectedItems().FirstOrDefault();
                return timelinePanelViewModel.Bridge.GetIncidentForItem(item);
            }

            // Other data context types yield no incident, so the popup anchors at this control's
            // origin.
            return null;
        }
    }
}
