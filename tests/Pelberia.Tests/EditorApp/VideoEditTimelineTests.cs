/*
 * Checks how video edits are opened and shown in the headless editor. It looks at which timeline
 * bridge the factory from the dependency container picks for an edit type, and at what a bridge
 * lays out after Init and Arrange. It checks that an edit pane raised by the create-edit event
 * stays open after its auto-play, and that the live capture dialog's validation works. It also
 * checks the flag colour palette in a context menu. Tests that need the main window dismiss the
 * first message box and wait for the "Practice reel" text before they start.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using LanvaLix.Editor;
using Pelberia.Data;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.View.Services;
using Pelberia.Client.Controls.Avalonia.Controls;
using SkiaSharp;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

public class VideoEditTimelineTests
{
    [AvaloniaFact]
    public async Task A_live_capture_or_imported_video_edit_opens_in_the_timeline_of_a_teams_video()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The edit that File > New > Live capture and Import video open.
        var edit = new CustomerEditState(new CustomerEdit { Id = "capture", EditType = EditDataEventArgs.ForLiveCapture().EditType });

        // The bridge is asked for the Timeline presentation. For this edit type the factory is
        // expected to return the team source bridge.
        var bridge = await DependencyResolver.Container.GetService<ITimelineContentBridgeFactory>().Create<CustomerClipRowBaseViewModel>(edit, PresentationViewType.Timeline);

        Assert.IsType<TeamSourceEditTimelineBridge>(bridge);
    }

    [AvaloniaFact]
    public void A_new_video_edit_opens_in_an_edit_pane_that_loads_without_a_failure()
    {
        using var editor = new SignedInEditor();
        // A message box comes up after sign-in; going back from it frees the window before the
        // list text is awaited.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        // The edit that a live capture or a video import asks for once its dialog is accepted.
        DependencyResolver.Container.GetService<IEventManager>().Raise<CreateNewEditEvent, EditDataEventArgs>(new EditDataEventArgs(EditType.Video) { Title = "Capture" });

        // This yields null until the bottom left group's selected panel is a dynamic pane, which
        // is where the raised create-edit event is expected to open the edit.
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel);
        Assert.NotNull(RunUntil(() => pane!.View?.IsInitialized == true ? pane : null));
        // The view's auto-play runs once it is initialized; a failure there closes the pane.
        var settled = DateTime.UtcNow.AddSeconds(2);
        // This lambda yields null for about two seconds of wall time, so auto-play has run and any
        // failure from it has had time to close the pane.
        RunUntil(() => DateTime.UtcNow > settled ? pane : null);
        Assert.Equal(EditType.Video, pane!.Edit.Data.EditType);
        Assert.Same(pane, viewModel.BottomLeftPanelGroup.SelectedPanel);
        // No message box and the same selected pane together show that the failure path did not
        // run.
        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>());
        Assert.Empty(editor.Errors);
    }

    // A timeline made over video assets (an import's, a capture's, Video Assets' Create Edit) holds them as stream
    // sources; its Timeline view lays them out as the stored timelines' Video sources.
    [AvaloniaFact]
    public async Task A_timeline_made_over_an_asset_lays_out_the_assets_video()
    {
        using var editor = new SignedInEditor(signIn: false);
        // The edit has no clips, only one stream media source that points at an asset.
        var edit = new CustomerEditState(new CustomerEdit { Id = "import", EditType = EditType.Video,
            MediaSources = [new Pelberia.Editor.Data.StreamMediaSource(new Pelberia.Client.Media.Primitives.HyperAssetLookup { AssetID = "asset1" })] });
        var bridge = await DependencyResolver.Container.GetService<ITimelineContentBridgeFactory>().Create<CustomerClipRowBaseViewModel>(edit, PresentationViewType.Timeline);
        // Immediate schedulers let Init and Arrange finish their work within the awaited calls.
        var timeline = new Pelberia.Client.Controls.Timeline.TimelineViewModel(new Pelberia.Tests.ImmediateSchedulers());
        // No clip rows are passed, so everything laid out can only come from the edit's media
        // sources.
        await ((TeamSourceEditTimelineBridge)bridge).Init(Array.Empty<CustomerClipRowBaseViewModel>(), timeline);

        await ((TeamSourceEditTimelineBridge)bridge).Arrange();

        // One stream source gives exactly one interval line of the stream media type.
        Assert.Single(timeline.IntervalsLine.OfType<TeamSourceEditTimelineBridgeBase.StreamMediaIntervallineViewModel>());
    }

    // A custom edit's timeline made again makes new incidents for its clips; the ones it dropped no longer
    // follow their clip (a clip flagged afterwards flags its new incident alone).
    [AvaloniaFact]
    public async Task A_custom_edit_timeline_made_again_lets_go_of_its_dropped_incidents()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        var edit = new CustomerEditState(new CustomerEdit { Id = "custom", EditType = EditType.Custom });
        var clip = DependencyResolver.Container.GetService<IPlaylistRowFactory>().Create(new CustomerClipState(new EditorClip
        {
            CustomerClip = new CustomerClip
            {
                Id = "clip1", Title = "Drill", Timings = new ClipTimings { StartIn = 0, StartOut = 10000 },
                MediaSources = [new MediaSource { MediaIdentifier = "http://localhost/delivery/a1/drill.mp4", SourceType = MediaSourceType.File }]
            },
            Tags = []
        }), null);
        // The cast fails the test if the factory picks another bridge for a custom edit.
        var bridge = (CustomEditTimelineBridge)await DependencyResolver.Container.GetService<ITimelineContentBridgeFactory>().Create<CustomerClipRowBaseViewModel>(edit, PresentationViewType.Timeline);
        var timeline = new Pelberia.Client.Controls.Timeline.TimelineViewModel(new Pelberia.Tests.ImmediateSchedulers());
        await bridge.Init(new[] { clip }, timeline);
        await bridge.Arrange();
        // After the first Arrange, the one clip has one incident. It is kept so the test can check
        // it after it is replaced.
        var dropped = Assert.Single(timeline.Incidents.OfType<CustomerClipIncidentViewModel>());

        // A second Arrange replaces the incident. Single below also proves the old one left the
        // timeline.
        await bridge.Arrange();
        clip.IsFlagged = true;

        Assert.True(Assert.Single(timeline.Incidents.OfType<CustomerClipIncidentViewModel>()).IsFlagged);
        // The incident from the first Arrange must not follow the flag set on the clip after it
        // was dropped.
        Assert.False(dropped.IsFlagged);
    }

    [AvaloniaFact]
    public void File_new_live_capture_opens_the_capture_dialog_with_the_sdk_devices_and_refuses_an_empty_video_name()
    {
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));

        DependencyResolver.Container.GetService<AppMenuViewModel>().FileCreateLiveCaptureEditCommand.Execute(null);

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateLiveCaptureEditDialogViewModel>().FirstOrDefault())!;
        // The capture dialog opens with an ingestion source already chosen, and its device display
        // name is checked.
        Assert.Equal("Stand-in camera", dialog.SelectedIngestionSource!.Device.NameDisplay);
        dialog.EditName = "Practice";
        // A name for the edit alone is not enough, because the empty video name still fails
        // validation.
        Assert.True(dialog.HasErrors);
        dialog.VideoName = "Practice";
        Assert.False(dialog.HasErrors);
        Assert.Empty(editor.Errors);
    }

    // A timeline row's Flag row item opens its colour palette in the row's menu, and a colour picked there runs
    // the item's flag command with it.
    [AvaloniaFact]
    public void The_flag_row_item_opens_its_colour_palette_and_a_colour_picked_flags_with_it()
    {
        using var editor = new SignedInEditor(signIn: false);
        SKColor? flagged = null;
        // The command only records the colour it is run with, so the assertion can compare what
        // the palette sent.
        var flag = new ColorPickerContextMenuItemViewModel("Flag row", ReactiveUI.ReactiveCommand.Create<SKColor>(c => flagged = c), null);
        var menu = DependencyResolver.Container.GetService<IContextMenuService>().CreateContextMenuWithCustomViews([flag]);
        var host = new Window { Content = new Border { ContextMenu = menu }, Width = 800, Height = 600 };
        // The host window is shown so the border and its context menu are in a live visual tree
        // before the menu opens.
        host.Show();
        menu.Open(host.Content as Control);
        var item = menu.Items.OfType<MenuItem>().Single(i => (string?)i.Header == "Flag row");

        item.IsSubMenuOpen = true;
        // The palette is awaited until it is visible and its select command is bound. A click
        // before that would run nothing.
        var palette = RunUntil(() => item.GetLogicalDescendants().OfType<ColorPickerPalette>().FirstOrDefault(p => p.IsVisible && p.SelectColorCommand != null))!;
        var hue = Pelberia.Controls.ViewModels.VariantsViewModel.VerticalHueSets.First();
        // Swatches are told apart by their tooltip, which holds the hue string itself.
        var swatch = palette.GetVisualDescendants().OfType<Button>().First(b => (string?)ToolTip.GetTip(b) == hue);
        // Raising the click event directly runs the button's command without pointer input.
        swatch.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

        var color = Avalonia.Media.Color.Parse(hue);
        // The hue string is parsed with Avalonia and rebuilt as an SKColor channel by channel, so
        // the recorded colour must match it exactly, alpha included.
        Assert.Equal(new SKColor(color.R, color.G, color.B, color.A), flagged);
        // The menu and window are closed so nothing stays open after the test.
        menu.Close();
        host.Close();
    }
}
