/*
 * Runs an info bubble container in a headless window, and checks that only the container whose
 * kind the provider answers opens a popup beside itself. Dismissing the bubble through its command
 * then closes that popup and runs the bubble's dismiss callback.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.Info;

namespace Pelberia.Tests.Editor;

public class InfoBubbleContainerTests
{
    /// <summary>
    /// A provider that returns its bubble for one kind only; the other members are inert.
    /// </summary>
    private sealed class OneBubble(InfoBubbleKind kind, InfoBubbleViewModel bubble) : IInfoBubbleProvider
    {
        public InfoBubbleViewModel? TryGetInfoBubble(InfoBubbleKind k) => k == kind ? bubble : null;
        public IReadOnlyDictionary<InfoBubbleKind, bool> InfoButtonVisibilities { get; } = new Dictionary<InfoBubbleKind, bool>();
        public bool CanHideAll => false;
        public bool CanRestoreAll => false;
        public void HideAll() { }
        public void RestoreAll() { }
        public SubscriptionLevel Subscription => default;
    }

    [AvaloniaFact]
    public void The_bubble_of_its_kind_shows_beside_the_control_and_dismissing_it_closes_it_for_good()
    {
        var dismissed = false;
        // The second constructor argument is the callback run on dismissal; the flag records that
        // it ran.
        var bubble = new InfoBubbleViewModel(null!, () => dismissed = true) { Message = "Drag edits into folders" };
        var provider = new OneBubble(InfoBubbleKind.EditsFoldersExpander, bubble);
        // A container of a kind that the provider has no bubble for, which must show no popup.
        var other = new InfoBubbleContainer { InfoBubbleProvider = provider, InfoBubbleKind = InfoBubbleKind.ShotChartExpander };
        var container = new InfoBubbleContainer { InfoBubbleProvider = provider, InfoBubbleKind = InfoBubbleKind.EditsFoldersExpander };
        // The test application has no theme: the window gets the layer that popups open in.
        var window = new Window
        {
            Content = new StackPanel { Children = { other, container } },
            Template = new FuncControlTemplate<Window>((w, _) => new VisualLayerManager
            {
                Child = new ContentPresenter { [!ContentPresenter.ContentProperty] = w[!ContentControl.ContentProperty] }
            })
        };
        window.Show();
        // Runs the queued UI work, such as layout and opening the popup, before the asserts.
        Dispatcher.UIThread.RunJobs();

        Assert.Empty(other.GetLogicalChildren().OfType<Popup>());
        var popup = Assert.Single(container.GetLogicalChildren().OfType<Popup>());
        Assert.True(popup.IsOpen);

        // The command closes the popup that is already open and runs the callback given to the
        // view model.
        bubble.DismissCommand.Execute(null);

        Assert.False(popup.IsOpen);
        Assert.True(dismissed);
    }
}
