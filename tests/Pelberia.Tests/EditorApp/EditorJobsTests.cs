using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using LanvaLix.Editor;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The Editor's jobs as a user runs them in the signed-in main window, by its own controls.
public class EditorJobsTests
{
    // Escape closes dialogs, not the signed-in main window.
    [AvaloniaFact]
    public void Escape_leaves_the_main_window_open()
    {
        using var editor = SignedIn();
        var closed = false;
        editor.Window.Closed += (_, _) => closed = true;
        editor.Window.KeyPressQwerty(PhysicalKey.Escape, RawInputModifiers.None);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.False(closed);
    }

    [AvaloniaFact]
    public void Pressing_a_tab_of_the_left_column_shows_its_panel()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;

        Click(editor, editor.Text("Timelines")!);

        Assert.Same(viewModel.SourceEditsPanel, viewModel.TopLeftBottomPanelGroup.SelectedPanel);
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void Right_clicking_an_open_edits_header_opens_its_menu_whose_close_closes_the_pane()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var header = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Panels.DynamicPaneView>().Single();

        Click(editor, header.GetVisualDescendants().OfType<TextBlock>().First(), MouseButton.Right);

        var menu = RunUntil(() => header.ContextMenu is { IsOpen: true, ItemCount: > 0 } open ? open : null)!;
        menu.Items.OfType<MenuItem>().Single(i => (string?)i.Header == "Close").Command!.Execute(null);
        Assert.NotNull(RunUntil(() => viewModel.BottomLeftPanelGroup.Panels.Contains(pane) ? null : pane));
        Assert.Empty(editor.Errors);
    }

    // A right click of the empty tab strip of the area under the player opens the area's menu, whose Close All Tabs closes the open edit's pane.
    [AvaloniaFact]
    public void Right_clicking_the_empty_tab_strip_under_the_player_opens_the_areas_menu_whose_close_all_tabs_closes_the_pane()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        var group = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.DockPaneGroup>().Single(g => g.DataContext == viewModel.BottomLeftPanelGroup);
        var tab = RunUntil(() => group.Panes.SingleOrDefault(p => p.Bounds.Width > 0))!;

        var strip = tab.TranslatePoint(new Point(tab.Bounds.Width + 40, tab.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(strip);
        editor.Window.MouseDown(strip, MouseButton.Right);
        editor.Window.MouseUp(strip, MouseButton.Right);

        var menu = RunUntil(() => group.ContextMenu is { IsOpen: true, ItemCount: > 0 } open ? open : null)!;
        Assert.Equal(viewModel.BottomLeftPanelGroup.MenuViewModel.MenuItems.Select(i => i.Text), menu.Items.Select(i => (i as MenuItem)?.Header as string));
        Assert.IsType<Separator>(menu.Items[5]);
        menu.Items.OfType<MenuItem>().Single(i => (string?)i.Header == "Close All Tabs").Command!.Execute(null);
        Assert.NotNull(RunUntil(() => viewModel.BottomLeftPanelGroup.Panels.Contains(pane) ? null : pane));
        Assert.Empty(editor.Errors);
    }

    [AvaloniaFact]
    public void The_add_slide_hot_key_in_an_open_edits_playlist_asks_for_the_text_slide()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;

        // A click in the playlist makes its pane the active one; A is the default layout's add-slide key.
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);

        Assert.NotNull(RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault()));
        Assert.Empty(editor.Errors);
    }

    // An open edit's playlist view hands the app's info bubbles to the bubble beside its shot chart expander.
    [AvaloniaFact]
    public void The_playlists_shot_chart_bubble_has_the_apps_info_bubbles()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var bubble = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.InfoBubbleContainer>()
            .FirstOrDefault(b => b.InfoBubbleKind == Pelberia.Editor.Model.Configuration.InfoBubbleKind.ShotChartExpander && b.DataContext is PlaylistPanelViewModel))!;

        Assert.Same(DependencyResolver.Get<IInfoBubbleProvider>(), bubble.InfoBubbleProvider);
        Assert.Empty(editor.Errors);
    }

    // An image file dropped on an open edit's playlist opens the Add Image Slides dialog with it; Add puts the
    // image slide in the playlist, named after the file.
    [AvaloniaFact]
    public void An_image_dropped_on_the_playlist_is_added_as_an_image_slide()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        var image = Path.Combine(Directory.CreateTempSubdirectory("editor-slides-").FullName, "Press break.png");
        using (var bitmap = new SkiaSharp.SKBitmap(64, 36))
        using (var file = File.Create(image))
        {
            bitmap.Encode(file, SkiaSharp.SKEncodedImageFormat.Png, 100);
        }

        var files = new DataObject();
#pragma warning disable CS0618 // the file names format the playlist's drop behaviour reads
        files.Set(DataFormats.FileNames, new[] { image });
#pragma warning restore CS0618
        // The file dragged from the system's file manager onto the playlist's grid (its drop behaviours hear it).
        var point = new Point(playlist.Bounds.Width / 2, 40);
        playlist.RaiseEvent(new DragEventArgs(Avalonia.Input.DragDrop.DragEnterEvent, files, playlist, point, KeyModifiers.None));
        playlist.RaiseEvent(new DragEventArgs(Avalonia.Input.DragDrop.DropEvent, files, playlist, point, KeyModifiers.None));

        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ImportSlideDialogViewModel>().FirstOrDefault(d => d.Files.Count == 1))!;
        Assert.Equal("Add Image Slides", dialog.Title);
        dialog.AcceptCommand.Execute(null);
        var playlistPanel = (PlaylistPanelViewModel)playlist.DataContext!;
        Assert.NotNull(RunUntil(() => playlistPanel.ItemsProxy.OfType<SlideRowViewModel>().FirstOrDefault(s => s.Title == "Press break")));
        Assert.Empty(editor.Errors);
        Directory.Delete(Path.GetDirectoryName(image)!, true);
    }

    // A text slide added to an open edit's playlist shows its order in the # cell, without the error mark, its
    // title in the Title cell and its duration in the Duration cell, among the playlist's further columns.
    [AvaloniaFact]
    public void A_playlist_row_shows_its_order_title_and_duration()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        var slide = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;

        slide.ContentTitle = "Zone press";
        slide.AcceptCommand.Execute(null);

        var added = RunUntil(() => playlist.GetVisualDescendants().OfType<DataGridRow>()
            .FirstOrDefault(r => r.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Zone press")))!;
        Assert.Equal("1", added.GetVisualDescendants().OfType<TextBlock>().Single(t => t.Name == "orderText").Text);
        Assert.False(added.GetVisualDescendants().OfType<Control>().Single(c => c.Name == "mediaErrorIcon").IsVisible);
        Assert.Equal(new[] { "Chat", "Text Overlay", "Duration" }, playlist.Columns.Select(c => c.Header as string)
            .Where(h => h is "Chat" or "Text Overlay" or "Duration"));
        Assert.Matches(@"\d", ((TextBlock)playlist.Columns.Single(c => c.Header as string == "Duration").GetCellContent(added)!).Text);
        // The edit's clip count follows a second later.
        var calls = editor.Server.Calls;
        Assert.NotNull(RunUntil(() => { lock (calls) return calls.SelectMany(c => c.Args).OfType<IEnumerable<global::LanvaLix.Editor.CustomerEdit>>().SelectMany(e => e).FirstOrDefault(e => e.ClipCount == 1); }));
        Assert.Empty(editor.Errors);
    }

    // Create Link on a row of the Timelines list shows the edit's invite URL.
    [AvaloniaFact]
    public void Create_link_on_a_timelines_row_shows_the_edits_invite_url()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        Click(editor, editor.Text("Timelines")!);
        var panel = viewModel.SourceEditsPanel;
        panel.SelectedItems.Add(RunUntil(() => panel.ItemsProxy.OfType<SourceEditRowViewModel>().FirstOrDefault())!);

        panel.CreateLinkCommand.Execute(null);

        var link = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ShareURLDialogViewModel>().FirstOrDefault())!;
        Assert.Equal("Create Link - Practice reel", link.Title);
        Assert.Contains("=", link.Url);
        Assert.Empty(editor.Errors);
    }

    // Send and Export on a row of the Timelines list open the share and export dialogs for its edit.
    [AvaloniaFact]
    public void Send_and_export_on_a_timelines_row_open_their_dialogs()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        Click(editor, editor.Text("Timelines")!);
        var panel = viewModel.SourceEditsPanel;
        panel.SelectedItems.Add(RunUntil(() => panel.ItemsProxy.OfType<SourceEditRowViewModel>().FirstOrDefault())!);

        panel.SendEditCommand.Execute(null);
        // The test server's team has no other member, which the share service says.
        var send = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!;
        Assert.Equal("Edit Sharing", send.Title);
        send.GoBack();

        panel.ExportCommand.Execute(null);

        Assert.NotNull(RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault()));
        Assert.Empty(editor.Errors);
    }

    // Export on a Timelines row, with CSV only, writes each clip's game date, as the edit's own pane's export does: the
    // list's rows take the sport's event data of their clips.
    [AvaloniaFact]
    public void A_timelines_rows_export_as_csv_only_writes_the_clips_game_date()
    {
        using var editor = new SignedInEditor(signIn: false);
        editor.Server.Grant("export_playlist_data");
        var login = (Pelberia.Editor.ViewModel.Dialogs.IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>([new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = "clip1", Title = "Drill", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new global::LanvaLix.Editor.ClipTimings { StartOut = 1000 },
                Game = new() { Id = "g1", Date = new DateTime(2026, 11, 20) } },
            Tags = []
        }], 1) });
        Click(editor, RunUntil(() => editor.Text("Timelines"))!);
        var panel = ((MainWindowViewModel)editor.Window.DataContext!).SourceEditsPanel;
        panel.SelectedItems.Add(RunUntil(() => panel.ItemsProxy.OfType<SourceEditRowViewModel>().FirstOrDefault(r => r.GetModel().Data.Title == "Practice reel"))!);
        panel.ExportCommand.Execute(null);
        var export = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault())!;
        var root = Directory.CreateTempSubdirectory("editor-csv-").FullName;
        export.RootPath = root;
        var dialog = RunUntil(() => editor.Dialogs.GetCurrentNavigationItem()?.Dialog as Pelberia.Editor.View.Dialogs.ExportEditDialog)!;
        RunUntil(() => dialog.GetVisualDescendants().OfType<Avalonia.Controls.RadioButton>().FirstOrDefault(r => (string?)r.Content == "CSV only"))!
            .Command!.Execute(Pelberia.Editor.Model.Enums.ExportDestination.Csv);
        RunUntil(() => dialog.GetVisualDescendants().OfType<Avalonia.Controls.Button>().FirstOrDefault(b => (string?)b.Content == "OK" && b.Command?.CanExecute(null) == true))!.Command!.Execute(null);

        var file = Path.Combine(root, export.EditFolder!, "Export.csv");
        Assert.NotNull(RunUntil(() => File.Exists(file) && File.ReadAllLines(file).Length > 1 ? file : null));
        using var csv = new CsvHelper.CsvReader(new StringReader(File.ReadAllText(file)), System.Globalization.CultureInfo.InvariantCulture);
        csv.Read();
        csv.ReadHeader();
        Assert.True(csv.Read());
        Assert.Equal("Drill", csv.GetField("Title"));
        Assert.NotEqual("", csv.GetField("Date"));
        Assert.Empty(editor.Errors);
        Directory.Delete(root, true);
    }

    // Send on a Timelines row opens the share dialog: its one tab lists the team's members once (no tab strip),
    // under the count of those picked of all of them.
    [AvaloniaFact]
    public void The_share_dialog_lists_the_teams_members_once_under_their_count()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        Click(editor, editor.Text("Timelines")!);
        var panel = viewModel.SourceEditsPanel;
        panel.SelectedItems.Add(RunUntil(() => panel.ItemsProxy.OfType<SourceEditRowViewModel>().FirstOrDefault())!);
        ((Pelberia.Editor.Services.Security.UserProfile)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current!).Setup(new[]
        {
            new global::LanvaLix.Security.UserRef { Id = "u2", First = "Dana", Last = "Reyes" },
            new global::LanvaLix.Security.UserRef { Id = "u3", First = "Sam", Last = "Okafor" }
        });

        panel.SendEditCommand.Execute(null);

        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<SelectTeamMembersDialogViewModel>().FirstOrDefault());
        var dialog = (Window)editor.Dialogs.GetCurrentNavigationItem().Dialog;
        Assert.NotNull(RunUntil(() => dialog.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "Selected (0/2)")));
        Assert.Single(dialog.GetVisualDescendants().OfType<Pelberia.Editor.View.Dialogs.SelectionDialogContentView>(), v => v.IsEffectivelyVisible);
        dialog.Close();
        Assert.Empty(editor.Errors);
    }

    // The share dialog's team members tab has the Groups picker (team member labels) in its header and, on each member's
    // row, the name with its groups and the Assign To Groups button.
    [AvaloniaFact]
    public void The_share_dialogs_members_have_their_groups_and_the_groups_picker()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        Click(editor, editor.Text("Timelines")!);
        var panel = viewModel.SourceEditsPanel;
        panel.SelectedItems.Add(RunUntil(() => panel.ItemsProxy.OfType<SourceEditRowViewModel>().FirstOrDefault())!);
        ((Pelberia.Editor.Services.Security.UserProfile)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current!).Setup(new[]
        {
            new global::LanvaLix.Security.UserRef { Id = "u2", First = "Dana", Last = "Reyes" }
        });

        panel.SendEditCommand.Execute(null);

        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<SelectTeamMembersDialogViewModel>().FirstOrDefault());
        var dialog = (Window)editor.Dialogs.GetCurrentNavigationItem().Dialog;
        Assert.NotNull(RunUntil(() => dialog.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "Dana Reyes")));
        var groups = dialog.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageToggleButton>().Single(b => (string?)b.Content == "Groups" && b.IsEffectivelyVisible);
        Assert.Contains(dialog.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageButton>(), b => (string?)ToolTip.GetTip(b) == "Assign To Groups");
        // The picker's New Group... button is joined to its command, its list to the groups.
        var picker = (Control)((Flyout)groups.Flyout!).Content!;
        picker.DataContext = ((Pelberia.Editor.ViewModel.Dialogs.NamedTeamMembersSelectionTabViewModel)groups.DataContext!).TeamMemberLabelPick;
        var pickerWindow = new Window { Content = picker };
        pickerWindow.Show();
        Assert.NotNull(picker.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageButton>().Single(b => (string?)ToolTip.GetTip(b) == "New Group...").Command);
        Assert.NotNull(picker.GetVisualDescendants().OfType<ListBox>().Single().ItemsSource);
        pickerWindow.Close();
        dialog.Close();
        Assert.Empty(editor.Errors);
    }

    // A clip's tooltip in the Sequencer and Timeline views shows the clip, by the app's template for it.
    [AvaloniaFact]
    public void A_clips_tooltip_shows_its_title_and_comments()
    {
        var app = new Pelberia.Editor.Avalonia.App();
        app.Initialize();
        var tip = new Pelberia.Editor.ViewModel.Timeline.ToolTipIncidentViewModel(new Pelberia.Editor.ViewModel.Model.CustomerClipTooltipData
        {
            IncidentTitle = "3",
            Comments = "Fast break",
        });
        var template = app.DataTemplates.First(t => t.Match(tip));
        var window = new Window { Content = template.Build(tip), DataContext = tip };
        window.Show();
        window.UpdateLayout();

        var texts = window.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text).ToList();
        window.Close();
        Assert.Equal(["Clip 3", "Fast break"], texts);
    }

    // Ctrl+D in an open edit's playlist duplicates the selected clip (here a text slide the A hot key added).
    [AvaloniaFact]
    public void Ctrl_D_in_an_open_edits_playlist_duplicates_the_selected_clip()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        var panel = (PlaylistPanelViewModel)playlist.DataContext!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!.AcceptCommand.Execute(null);
        var slide = RunUntil(() => panel.ItemsProxy.OfType<CustomerClipRowBaseViewModel>().SingleOrDefault())!;
        panel.SelectedItems.Add(slide);

        editor.Window.KeyPressQwerty(PhysicalKey.D, RawInputModifiers.Control);

        Assert.NotNull(RunUntil(() => panel.ItemsProxy.OfType<CustomerClipRowBaseViewModel>().Count() == 2 ? panel : null));
        Assert.Empty(editor.Errors);
    }

    // Ctrl+W closes the selected pane of the area last clicked in: Deleted Edits (top right) while Practice reel is open
    // under the player; then, in Practice reel's playlist, the edit's pane as its pane menu's Close does, and a closed
    // pane leaves the key to the panes after it: Practice reel opened again closes again.
    [AvaloniaFact]
    public void Ctrl_W_closes_the_selected_pane_of_the_area_clicked_in_each_time_it_is_opened()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        void CtrlW()
        {
            editor.Window.KeyPressQwerty(PhysicalKey.W, RawInputModifiers.Control);
            editor.Window.KeyReleaseQwerty(PhysicalKey.W, RawInputModifiers.Control);
        }
        for (var opening = 0; opening < 2; opening++)
        {
            var row = RunUntil(() => editor.Text("Practice reel"))!;
            Click(editor, row);
            Click(editor, row);
            var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
            RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
            var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
                .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
            Click(editor, playlist);
            if (opening == 0)
            {
                editor.MenuItem("View", "Deleted Edits").Command!.Execute(null);
                var deleted = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as DeletedEditsPaneViewModel)!;
                Click(editor, RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
                    .FirstOrDefault(g => g.DataContext == deleted && g.IsVisible))!);
                CtrlW();
                Assert.NotNull(RunUntil(() => viewModel.TopRightPanelGroup.Panels.Contains(deleted) ? null : deleted));
                Assert.Contains(pane, viewModel.BottomLeftPanelGroup.Panels);
                Click(editor, playlist);
            }

            CtrlW();

            Assert.NotNull(RunUntil(() => viewModel.BottomLeftPanelGroup.Panels.Contains(pane) ? null : pane));
        }
        Assert.Empty(editor.Errors);
    }

    // A double click on an open edit's playlist row plays its clip in the player (here a text slide the A hot key added).
    [AvaloniaFact]
    public void Double_clicking_a_playlist_row_plays_its_clip()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
        dialog.ContentTitle = "Zone press";
        dialog.AcceptCommand.Execute(null);
        var slide = RunUntil(() => playlist.GetVisualDescendants().OfType<DataGridRow>().FirstOrDefault(r => r.Bounds.Width > 0 && r.DataContext is CustomerClipRowBaseViewModel))!;
        string? loaded = null;
        using var loads = DependencyResolver.Container.GetService<IEventManager>().GetEvent<MediaPlayerLoadContentEvent>().Subscribe(e => loaded = e.Content?.Title);

        var cell = slide.TranslatePoint(new Point(10, slide.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseDown(cell, MouseButton.Left);
        editor.Window.MouseUp(cell, MouseButton.Left);
        editor.Window.MouseDown(cell, MouseButton.Left);
        editor.Window.MouseUp(cell, MouseButton.Left);

        Assert.NotNull(RunUntil(() => loaded == "Zone press" ? loaded : null));
        Assert.Empty(editor.Errors);
    }

    // Text slides added to an open edit's playlist (the A hot key) are slides, which have no media to sync (no
    // error mark), and the player's Next moves from the first onto the next: the slide player opens it.
    [AvaloniaFact]
    public void A_new_text_slide_syncs_without_error_and_the_players_next_plays_it()
    {
        using var editor = SignedIn();
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        var panel = (PlaylistPanelViewModel)playlist.DataContext!;
        foreach (var title in new[] { "Zone press", "Fast break" })
        {
            Click(editor, playlist);
            editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
            var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
            dialog.ContentTitle = title;
            dialog.AcceptCommand.Execute(null);
            RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == title));
        }
        var slides = panel.ItemsProxy.ToList();
        Assert.All(slides, s => Assert.IsType<SlideRowViewModel>(s));
        Assert.NotNull(RunUntil(() => slides.All(s => s.MediaSyncState == Pelberia.Client.Media.MediaSyncJobState.Done) ? slides : null));

        panel.PlayItem(slides[0]);
        var player = (Pelberia.Editor.ViewModel.Media.SlidePlayerViewModel)editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Media.SlidePlayer>().Single().MediaPlayer!;
        RunUntil(() => player.Current?.Content == slides[0] ? player : null);
        Click(editor, editor.Window.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Next"));

        Assert.NotNull(RunUntil(() => player.Current?.Content == slides[1] && player.CurrentState != Pelberia.Editor.Model.Playback.MediaState.Closed ? player : null));
        Assert.Empty(editor.Errors);
    }

    // A text slide added to an open edit's playlist (the A hot key) and played shows its title on the player: the
    // slide's default layout draws its title for the whole slide.
    [AvaloniaFact]
    public void A_played_text_slide_shows_its_title_on_the_player()
    {
        using var editor = SignedIn();
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        var panel = (PlaylistPanelViewModel)playlist.DataContext!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
        dialog.ContentTitle = "Zone press";
        dialog.AcceptCommand.Execute(null);

        panel.PlayItem(RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == "Zone press"))!);
        var canvas = (Pelberia.Client.Controls.TextOverlay.ViewModels.TextOverlayCanvasViewModel)editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Client.Controls.Avalonia.SkiaCanvasHost>().Single().DataContext!;

        Assert.NotNull(RunUntil(() => canvas.IsVisible ? canvas.Shapes.Items.FirstOrDefault(s => s.IsVisible
            && s.Configuration is Pelberia.Client.Skia.Shapes.Interfaces.ITitleSlideTextBoxShapeConfiguration { Text: "Zone press" }) : null));
        Assert.Empty(editor.Errors);
    }

    // The control panel's Play/Pause pauses a playing text slide (the player's state reaches the panel), and plays it again.
    [AvaloniaFact]
    public void The_control_panels_play_pause_pauses_a_playing_slide_and_plays_it_again()
    {
        using var editor = SignedIn();
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        var panel = (PlaylistPanelViewModel)playlist.DataContext!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
        dialog.ContentTitle = "Zone press";
        dialog.AcceptCommand.Execute(null);
        panel.PlayItem(RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == "Zone press"))!);
        var state = Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.Services.Interfaces.IMediaPlayerStateProvider>();
        var playPause = editor.Window.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Play/Pause");
        RunUntil(() => state.IsPlaying ? state : null);

        Click(editor, playPause);
        Assert.NotNull(RunUntil(() => state.MediaState == Pelberia.Editor.Model.Playback.MediaState.Paused && !state.IsPlaying ? state : null));
        Click(editor, playPause);
        Assert.NotNull(RunUntil(() => state.IsPlaying ? state : null));
        Assert.Empty(editor.Errors);
    }

    // A media clip plays the file stored as its file source (here the servers' copy): its row gives that file's place in the video cache.
    [AvaloniaFact]
    public void A_media_clip_plays_its_file_source_from_the_video_cache()
    {
        using var editor = SignedIn();
        var clip = new Pelberia.Data.CustomerClipState(new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip
            {
                Title = "Drill", Timings = new global::LanvaLix.Editor.ClipTimings(),
                MediaSources = [new global::LanvaLix.Editor.MediaSource { MediaIdentifier = "http://localhost/delivery/a1/drill.mp4", SourceType = global::LanvaLix.Editor.MediaSourceType.File }]
            },
            Tags = []
        });

        var row = Assert.IsType<MediaClipRowViewModel>(Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Interfaces.IPlaylistRowFactory>().Create(clip, null));

        var cache = Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.Services.Interfaces.IStorageLocator>().LocalVideoCache;
        Assert.Equal(Path.Combine(cache, "drill.mp4"), row.GetMediaPath());
        Assert.Empty(editor.Errors);
    }

    // The program signed in, its new user's notice closed and the custom edits shown.
    // Deleting a timeline published to the team site asks the delete-published dialog, whose Also unpublish
    // deletes the timeline's practice session on the server.
    [AvaloniaFact]
    public void Deleting_a_published_timeline_unpublishes_it_through_its_dialog()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        Click(editor, editor.Text("Timelines")!);
        var panel = viewModel.SourceEditsPanel;
        var row = RunUntil(() => panel.ItemsProxy.OfType<SourceEditRowViewModel>().FirstOrDefault(r => r.IsPublishedToTeamSite))!;
        panel.SelectedItems.Add(row);

        panel.DeleteCommand.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<DeletePublishedTimelineDialogViewModel>().FirstOrDefault())!;
        dialog.AcceptCommand.Execute(null);

        var calls = editor.Server.Calls;
        Assert.NotNull(RunUntil(() => { lock (calls) return calls.FirstOrDefault(c => c.Method == "Delete" && Equals(c.Args[0], "session1")).Method; }));
        Assert.Empty(editor.Errors);
    }

    // A game's timeline (the team's timeline of a game, as the servers give it) opens its Timeline view
    // with the row perspectives of its kind, the first one chosen, so its rows show the game's events.
    [AvaloniaFact]
    public void A_game_timelines_timeline_view_takes_its_row_perspectives()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(EditType.TeamSourceEdit) { Title = "Harbor City vs Bayside" });
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;

        pane.View = RunUntil(() => pane.Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Timeline))!;

        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel.Perspectives.SelectedRowPerspective: not null } t ? t.TimelinePanel : null)!;
        Assert.Equal(["Classic", "Players"], timeline.Perspectives.RowPerspectives.Select(p => p.Title));
        // The timeline is loaded before the program is closed.
        Assert.NotNull(RunUntil(() => timeline.IsLoading ? null : timeline));
        Assert.Empty(editor.Errors);
    }

    // A game timeline's clip tagged 3 Pts Attempt and 3 Pts Made shows the pair of rows once: the rows made for its
    // tags are found again by the second pass over them.
    [AvaloniaFact]
    public void A_game_timeline_shows_a_clips_box_score_rows_once()
    {
        // The user's sport is basketball, whose tag hierarchy defines the rows.
        using var editor = new SignedInEditor(signIn: false);
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var outcomes = "5e456a29663c6b5fc446a61f";
        editor.Server.Keep(new EditorPlaylist { Items = new global::LanvaLix.PagedResponse<EditorClip>([new EditorClip
        {
            CustomerClip = new CustomerClip { Id = "clip1", Title = "First basket", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new ClipTimings { StartIn = 1000, StartOut = 5000 } },
            Tags = [new global::LanvaLix.Tagging.EventTag { Text = "3 Pts Attempt", TagHierarchyId = outcomes, NodeId = "5e456a24cdfb44a81c4b2c40" },
                new global::LanvaLix.Tagging.EventTag { Text = "3 Pts Made", TagHierarchyId = outcomes, NodeId = "5e456a24cdfb44a81c4b2c42" }]
        }], 1) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(EditType.TeamSourceEdit) { Title = "Harbor City vs Bayside" });
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        pane.View = RunUntil(() => pane.Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Timeline))!;

        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel: { IsLoading: false } t } && t.Timeline.Rows.Any(r => r.Title == "3 Pts Made") ? t : null)!;
        Assert.Single(timeline.Timeline.Rows, r => r.Title == "3 Pts Attempt");
        Assert.Single(timeline.Timeline.Rows, r => r.Title == "3 Pts Made");
    }

    // Two clips tagged with their team (each its own team tag, as the servers' game events): the team is the row the
    // clips' rows stand under, not also a row under itself.
    [AvaloniaFact]
    public void A_game_timelines_team_shows_as_its_row_only_once()
    {
        using var editor = new SignedInEditor(signIn: false);
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        EditorClip Clip(int n) => new()
        {
            CustomerClip = new CustomerClip { Id = $"clip{n}", Title = $"Clip {n}", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new ClipTimings { StartIn = n * 10000, StartOut = n * 10000 + 5000 } },
            Tags = [new global::LanvaLix.Tagging.EventTag { Id = $"team{n}", Text = "Harbor City", TagHierarchyId = "5e456a2b663c6b5fc446a625", NodeId = "5e456a24cdfb44a81c4b2c60" },
                new global::LanvaLix.Tagging.EventTag { Id = $"shot{n}", Text = "3 Pts Attempt", TagHierarchyId = "5e456a29663c6b5fc446a61f", NodeId = "5e456a24cdfb44a81c4b2c40" }]
        };
        editor.Server.Keep(new EditorPlaylist { Items = new global::LanvaLix.PagedResponse<EditorClip>([Clip(1), Clip(2)], 2) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(EditType.TeamSourceEdit) { Title = "Harbor City vs Bayside" });
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        pane.View = RunUntil(() => pane.Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Timeline))!;

        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel: { IsLoading: false } t } && t.Timeline.Rows.Any(r => r.Title == "3 Pts Attempt") ? t : null)!;
        Assert.Single(timeline.Timeline.Rows, r => r.Title == "Harbor City");
    }

    // A row of an edit's Timeline view dropped onto one of its own child rows stays where it was, with its child rows
    // under it.
    [AvaloniaFact]
    public async Task A_timeline_row_dropped_on_its_own_child_row_stays_with_its_children()
    {
        using var editor = new SignedInEditor(signIn: false);
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        editor.Server.Keep(new EditorPlaylist { Items = new global::LanvaLix.PagedResponse<EditorClip>([new EditorClip
        {
            CustomerClip = new CustomerClip { Id = "clip1", Title = "Clip 1", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new ClipTimings { StartIn = 10000, StartOut = 15000 } },
            Tags = [new global::LanvaLix.Tagging.EventTag { Id = "team1", Text = "Harbor City", TagHierarchyId = "5e456a2b663c6b5fc446a625", NodeId = "5e456a24cdfb44a81c4b2c60" },
                new global::LanvaLix.Tagging.EventTag { Id = "shot1", Text = "3 Pts Attempt", TagHierarchyId = "5e456a29663c6b5fc446a61f", NodeId = "5e456a24cdfb44a81c4b2c40" }]
        }], 1) });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var edits = RunUntil(() => viewModel.CustomEditsPanel.ItemsProxy.Any(r => r.Title == "Practice reel") ? viewModel.CustomEditsPanel : null)!;
        edits.SelectedItem = edits.ItemsProxy.Single(r => r.Title == "Practice reel");
        edits.EditRowDoubleClickCommand.Execute(null);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        pane.View = RunUntil(() => pane.Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Timeline))!;
        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel: { IsLoading: false } t } && t.Timeline.Rows.Any(r => r.Title == "3 Pts Attempt") ? t : null)!;
        var team = timeline.Timeline.Rows.Single(r => r.Title == "Harbor City");
        var rows = timeline.Timeline.Rows.ToArray();
        Assert.True(timeline.CanEdit);
        Assert.NotEmpty(timeline.Timeline.GetAllHierarchyChildRows(team));

        await timeline.AcceptDrop(new Pelberia.Client.Controls.Avalonia.DragDrop.DropData(Pelberia.Client.Controls.Avalonia.DragDrop.DropPosition.Before, true, timeline.Timeline.GetAllHierarchyChildRows(team).First()),
            new TimelineSelectionData<CustomerClipRowBaseViewModel>(timeline.ItemsProxy.ToArray(), timeline.GetDescriptor(), true, [team]));

        Assert.Equal(rows, timeline.Timeline.Rows);
    }

    // A practice edit (the kind Team Site publishes) opens on its Timeline view, the team's timeline over its video.
    [AvaloniaFact]
    public void A_practice_edit_opens_on_its_timeline_view()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(EditType.Practice) { Title = "Thursday shootaround" });
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;

        Assert.NotNull(RunUntil(() => pane.View is { ViewType: PresentationViewType.Timeline, IsInitialized: true } view ? view : null));
        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>());
        Assert.Empty(editor.Errors);
    }

    // Tools > Options, Hot keys: a searched action of the default layout shows its name, its key and "(Add)" for no alternate key.
    [AvaloniaFact]
    public void The_options_hot_keys_tab_names_the_default_layouts_actions_and_their_keys()
    {
        using var editor = SignedIn();
        var dialog = OpenHotKeys(editor);

        dialog.GetVisualDescendants().OfType<TextBox>().Single(t => t.Watermark == "Search").Text = "trim";

        var row = RunUntil(() => dialog.GetVisualDescendants().OfType<DataGridRow>()
            .FirstOrDefault(r => r.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Trim start point (IN)")))!;
        Assert.Equal(new[] { "I", "(Add)" }, row.GetVisualDescendants().OfType<Button>().Where(b => b.Width == 145)
            .Select(b => string.Concat(b.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text))));
        dialog.Close();
        Assert.Empty(editor.Errors);
    }

    // Tools > Options: Auto pause changed alone enables OK, which stores it with the user's general options.
    [AvaloniaFact]
    public void Auto_pause_changed_alone_is_stored_by_OK_on_the_options()
    {
        using var editor = SignedIn();
        RunUntil(() => editor.MenuItem("Tools", "Options...").Command is { } command && command.CanExecute(null) ? command : null)!.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<OptionsDialogViewModel>().FirstOrDefault())!;
        var autoPause = !dialog.OptionsAutoPauseEnabled;

        dialog.OptionsAutoPauseEnabled = autoPause;

        RunUntil(() => dialog.AcceptCommand.CanExecute(null) ? dialog : null)!.AcceptCommand.Execute(null);
        Assert.Equal(autoPause, DependencyResolver.Container.GetService<Pelberia.Editor.Services.Interfaces.IUserConfigurationService>().Options.Current.GeneralOptions.AutoPauseEnabled);
        Assert.Empty(editor.Errors);
    }

    // The hot keys' section header folds its section by its arrow button, themed by the options dialog.
    [AvaloniaFact]
    public void A_hot_keys_section_header_of_the_options_folds_its_rows()
    {
        using var editor = SignedIn();
        var dialog = OpenHotKeys(editor);
        var header = RunUntil(() => dialog.GetVisualDescendants().OfType<DataGridRowGroupHeader>().FirstOrDefault())!;
        var expander = header.GetVisualDescendants().OfType<Avalonia.Controls.Primitives.ToggleButton>().Single(b => b.Name == "PART_ExpanderButton");
        Assert.Same(dialog.Resources["HotkeysRowGroupExpanderButtonTheme"], expander.Theme);
        Assert.Equal("Edits", expander.Content);

        bool EditsShow() => dialog.GetVisualDescendants().OfType<DataGridRow>()
            .Any(r => r.IsVisible && r.DataContext is Pelberia.Editor.Model.Configuration.AppAction { HotkeySection: "Edits" });
        Assert.NotNull(RunUntil(() => EditsShow() ? header : null));

        var arrow = expander.TranslatePoint(new Point(10, expander.Bounds.Height / 2), dialog)!.Value;
        dialog.MouseDown(arrow, MouseButton.Left);
        dialog.MouseUp(arrow, MouseButton.Left);

        Assert.NotNull(RunUntil(() => EditsShow() ? null : header));
        dialog.Close();
        Assert.Empty(editor.Errors);
    }

    // File > Import > Import video: its Add Game opens the game chooser with the user's leagues; a video dropped on the
    // Import Video dialog is read by the media analyser (the Vid SDK's ffprobe), and with Upload Now off the import links
    // the original file, so the Video Assets panel lists the new asset with its original video as its copy on this
    // machine, its path linked in the Location column.
    [AvaloniaFact]
    public void An_imported_video_shows_in_the_video_assets_panel_with_its_original_file()
    {
        var folder = Directory.CreateTempSubdirectory("editor-import-").FullName;
        var video = Path.Combine(folder, "Zone press.mp4");
        using (var ffmpeg = System.Diagnostics.Process.Start("ffmpeg", ["-loglevel", "error", "-f", "lavfi", "-i", "testsrc=duration=2:size=160x120:rate=25", "-pix_fmt", "yuv420p", video]))
        {
            ffmpeg.WaitForExit();
        }
        // The analyser looks in the Vid SDK's folder, as the source manager's start (the program's root services) sets it.
        using var editor = new SignedInEditor(container => container.GetService<Pelberia.Client.Media.Core.Utilities.IMediaFileAnalyzer>().FFToolPath =
            Path.GetDirectoryName(Pelberia.Asset.EncodeClient.VidSdkEncoder.GetVidSdkPath())!);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        // The double's token lasts the test: the asset's cloud check asks the servers (none here) without refreshing it.
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var importVideo = editor.MenuItem("File", "Import").Items.OfType<MenuItem>()
            .Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.ImportVideoShortMenu);
        RunUntil(() => importVideo.Command is { } command && command.CanExecute(importVideo.CommandParameter) ? command : null)!.Execute(importVideo.CommandParameter);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateImportEditDialogViewModel>().FirstOrDefault())!;
        Assert.Equal(Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model.GameType.Practice, dialog.SelectedEventType);
        // Add Game opens the game chooser, its League list holding the user's leagues.
        dialog.ShowAddGameOptionsCommand.Execute().Subscribe();
        var chooser = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<GameSelectionViewModel>().FirstOrDefault())!;
        var leagues = RunUntil(() => ((Control)editor.Dialogs.GetCurrentNavigationItem().Dialog).GetLogicalDescendants().OfType<ComboBox>().FirstOrDefault(c => c.ItemCount > 0));
        Assert.Equal("League", ((global::LanvaLix.Sport.League)leagues!.Items[0]!).Name);
        // Its OK waits for a game to be picked.
        var ok = ((Control)editor.Dialogs.GetCurrentNavigationItem().Dialog).GetVisualDescendants().OfType<Button>().Single(b => (string?)b.Content == "OK");
        Assert.False(ok.IsEffectivelyEnabled);
        chooser.GoBack();

        var dropped = ((Pelberia.Client.Controls.Avalonia.DragDrop.IDragDropTarget<Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData>)dialog)
            .AcceptDrop(null!, new Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData([video]));
        RunUntil(() => dropped.IsCompleted && dialog.AcceptCommand.CanExecute(null) ? dialog : null);
        Assert.Equal(TimeSpan.FromSeconds(2), dialog.Files.Single().MediaInfo!.Duration);
        Assert.Equal("Zone press", dialog.EditName);
        ((System.Windows.Input.ICommand)dialog.ToggleUploadCommand).Execute(null);
        dialog.AcceptCommand.Execute(null);

        var asset = RunUntil(() => viewModel.VideoAssetsPanel.ItemsProxy.FirstOrDefault(a => a.Name == "Zone press"
            && a.LocalStatus == Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel.LocalAssetStatus.OriginalVideo));
        Assert.NotNull(asset);
        // Its Location cell links the original file, with neither the checking spinner nor the error mark.
        Click(editor, editor.Text("Video Assets")!);
        var link = RunUntil(() => editor.Text(video) is { IsEffectivelyVisible: true } text ? text : null);
        Assert.Contains("HyperLink", link!.Classes);
        Assert.False(asset!.Location.HasError);
        Assert.Empty(editor.Errors);
        Directory.Delete(folder, true);
    }

    // A video imported with Upload Now off into a new custom edit: the edit's Media view lists it, and its Upload cell
    // offers Convert and Upload, as the asset holds only its original file.
    [AvaloniaFact]
    public void An_imported_videos_media_view_row_offers_convert_and_upload()
    {
        var folder = Directory.CreateTempSubdirectory("editor-import-").FullName;
        var video = Path.Combine(folder, "Baseline.mp4");
        using (var ffmpeg = System.Diagnostics.Process.Start("ffmpeg", ["-loglevel", "error", "-f", "lavfi", "-i", "testsrc=duration=2:size=160x120:rate=25", "-pix_fmt", "yuv420p", video]))
        {
            ffmpeg.WaitForExit();
        }
        using var editor = new SignedInEditor(container => container.GetService<Pelberia.Client.Media.Core.Utilities.IMediaFileAnalyzer>().FFToolPath =
            Path.GetDirectoryName(Pelberia.Asset.EncodeClient.VidSdkEncoder.GetVidSdkPath())!);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var importVideo = editor.MenuItem("File", "Import").Items.OfType<MenuItem>()
            .Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.ImportVideoShortMenu);
        RunUntil(() => importVideo.Command is { } command && command.CanExecute(importVideo.CommandParameter) ? command : null)!.Execute(importVideo.CommandParameter);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateImportEditDialogViewModel>().FirstOrDefault())!;
        var dropped = ((Pelberia.Client.Controls.Avalonia.DragDrop.IDragDropTarget<Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData>)dialog)
            .AcceptDrop(null!, new Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData([video]));
        RunUntil(() => dropped.IsCompleted && dialog.AcceptCommand.CanExecute(null) ? dialog : null);
        dialog.SelectedImportAction = ImportAction.CreateCustomEdit;
        ((System.Windows.Input.ICommand)dialog.ToggleUploadCommand).Execute(null);
        dialog.AcceptCommand.Execute(null);

        var pane = RunUntil(() => new[] { viewModel.BottomLeftPanelGroup, viewModel.BottomRightPanelGroup, viewModel.TopRightPanelGroup }
            .SelectMany(g => g.Panels).OfType<DynamicPaneViewModel>().FirstOrDefault(p => p.Views.Any(v => v.ViewType == PresentationViewType.Media)))!;
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Media);
        var row = RunUntil(() => editor.Window.GetVisualDescendants().OfType<DataGridRow>()
            .FirstOrDefault(r => r.DataContext is AssetMediaSyncViewModel))!;
        Assert.NotNull(RunUntil(() => row.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == "Convert and Upload" && t.IsEffectivelyVisible)));
        Assert.Empty(editor.Errors);
        Directory.Delete(folder, true);
    }

    // A video imported with Upload Now into a custom edit while the upload service refuses it: the edit's Media view row
    // shows the failed upload's message in its Upload cell, in place of the upload's operations.
    [AvaloniaFact]
    public void A_media_view_rows_upload_cell_shows_its_failed_uploads_message()
    {
        var folder = Directory.CreateTempSubdirectory("editor-upload-failed-").FullName;
        var video = Path.Combine(folder, "Baseline.mp4");
        using (var ffmpeg = System.Diagnostics.Process.Start("ffmpeg", ["-loglevel", "error", "-f", "lavfi", "-i", "testsrc=duration=2:size=160x120:rate=25", "-pix_fmt", "yuv420p", video]))
        {
            ffmpeg.WaitForExit();
        }
        using var editor = new SignedInEditor(container =>
        {
            container.GetService<Pelberia.Client.Media.Core.Utilities.IMediaFileAnalyzer>().FFToolPath =
                Path.GetDirectoryName(Pelberia.Asset.EncodeClient.VidSdkEncoder.GetVidSdkPath())!;
            container.GetService<Pelberia.Asset.UploadService.Client.UploadManagerOptions>().UploadApi.Url = "http://localhost:1/";
        });
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var importVideo = editor.MenuItem("File", "Import").Items.OfType<MenuItem>()
            .Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.ImportVideoShortMenu);
        RunUntil(() => importVideo.Command is { } command && command.CanExecute(importVideo.CommandParameter) ? command : null)!.Execute(importVideo.CommandParameter);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateImportEditDialogViewModel>().FirstOrDefault())!;
        var dropped = ((Pelberia.Client.Controls.Avalonia.DragDrop.IDragDropTarget<Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData>)dialog)
            .AcceptDrop(null!, new Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData([video]));
        RunUntil(() => dropped.IsCompleted && dialog.AcceptCommand.CanExecute(null) ? dialog : null);
        dialog.SelectedImportAction = ImportAction.CreateCustomEdit;
        dialog.AcceptCommand.Execute(null);

        var pane = RunUntil(() => new[] { viewModel.BottomLeftPanelGroup, viewModel.BottomRightPanelGroup, viewModel.TopRightPanelGroup }
            .SelectMany(g => g.Panels).OfType<DynamicPaneViewModel>().FirstOrDefault(p => p.Views.Any(v => v.ViewType == PresentationViewType.Media)))!;
        pane.View = pane.Views.First(v => v.ViewType == PresentationViewType.Media);
        var row = RunUntil(() => editor.Window.GetVisualDescendants().OfType<DataGridRow>()
            .FirstOrDefault(r => r.DataContext is AssetMediaSyncViewModel))!;
        var error = RunUntil(() => ((AssetMediaSyncViewModel)row.DataContext!).AssetViewModel?.Error);
        Assert.NotNull(error);
        Assert.NotNull(RunUntil(() => row.GetVisualDescendants().OfType<TextBlock>().FirstOrDefault(t => t.Text == error && t.IsEffectivelyVisible)));
        Directory.Delete(folder, true);
    }

    // With Upload Now on, the imported video is converted to HLS by the Vid SDK tool (its stand-in hands it to ffmpeg),
    // its playlists and segments go up to the asset upload service (a local listener here, storing each file's bytes
    // by its path), and the asset is recorded as uploaded.
    [AvaloniaFact]
    public void An_imported_video_with_upload_now_is_converted_and_uploaded()
    {
        var folder = Directory.CreateTempSubdirectory("editor-upload-").FullName;
        var video = Path.Combine(folder, "Press break.mp4");
        using (var ffmpeg = System.Diagnostics.Process.Start("ffmpeg", ["-loglevel", "error", "-f", "lavfi", "-i", "testsrc=duration=2:size=160x120:rate=25", "-pix_fmt", "yuv420p", video]))
        {
            ffmpeg.WaitForExit();
        }
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var root = $"http://localhost:{((System.Net.IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var paths = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
        var stored = new System.Collections.Concurrent.ConcurrentDictionary<string, byte[]>();
        using var listener = new System.Net.HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch { return; }
                var path = context.Request.Url!.AbsolutePath;
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                var reply = "{\"id\":\"u1\"}";
                if (path == "/api/v3/upload/u1/files")
                {
                    var id = $"f{paths.Count}";
                    paths[id] = System.Text.Json.JsonDocument.Parse(body.ToArray()).RootElement.GetProperty("relativeFilePath").GetString()!;
                    reply = $"{{\"id\":\"{id}\",\"preSignedUrl\":\"{root}s3/{id}\"}}";
                }
                else if (path.StartsWith("/s3/"))
                {
                    stored[paths[path[4..]]] = body.ToArray();
                    context.Response.Headers["ETag"] = $"\"{path[4..]}\"";
                    context.Response.Headers["x-amz-checksum-crc32c"] = context.Request.Headers["x-amz-checksum-crc32c"];
                }
                var bytes = System.Text.Encoding.UTF8.GetBytes(reply);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });
        using var editor = new SignedInEditor(container =>
        {
            container.GetService<Pelberia.Client.Media.Core.Utilities.IMediaFileAnalyzer>().FFToolPath =
                Path.GetDirectoryName(Pelberia.Asset.EncodeClient.VidSdkEncoder.GetVidSdkPath())!;
            container.GetService<Pelberia.Asset.UploadService.Client.UploadManagerOptions>().UploadApi.Url = root;
        });
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        ((Pelberia.Data.Authentication.LoginTokenSet)DependencyResolver.Get<Pelberia.Data.IUserContext>().Current.Tokens).AccessTokenExpiresAt = DateTimeOffset.UtcNow.AddHours(1);
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var importVideo = editor.MenuItem("File", "Import").Items.OfType<MenuItem>()
            .Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.ImportVideoShortMenu);
        RunUntil(() => importVideo.Command is { } command && command.CanExecute(importVideo.CommandParameter) ? command : null)!.Execute(importVideo.CommandParameter);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateImportEditDialogViewModel>().FirstOrDefault())!;
        var dropped = ((Pelberia.Client.Controls.Avalonia.DragDrop.IDragDropTarget<Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData>)dialog)
            .AcceptDrop(null!, new Pelberia.Client.Controls.Avalonia.DragDrop.FileNamesListData([video]));
        RunUntil(() => dropped.IsCompleted && dialog.AcceptCommand.CanExecute(null) ? dialog : null);
        dialog.AcceptCommand.Execute(null);

        var asset = RunUntil(() => viewModel.VideoAssetsPanel.ItemsProxy.FirstOrDefault(a => a.Name == "Press break" && a.Model.Uploaded));
        Assert.NotNull(asset);
        Assert.Equal(100, asset.Model.UploadProgress);
        Assert.Contains(stored, f => f.Key.EndsWith("master.m3u8") && System.Text.Encoding.UTF8.GetString(f.Value).Contains("index.m3u8"));
        Assert.Contains(stored, f => f.Key.EndsWith(".ts") && f.Value.Length > 0);
        Assert.Empty(editor.Errors);
        Directory.Delete(folder, true);
    }

    // A custom edit's row shows the edit's sync progress only while a sync job of the edit runs.
    [AvaloniaFact]
    public void A_custom_edit_row_shows_its_sync_progress_only_while_the_edit_syncs()
    {
        using var editor = SignedIn();
        var bar = RunUntil(() => editor.Window.GetVisualDescendants().OfType<ProgressBar>()
            .FirstOrDefault(p => p.DataContext is CustomerEditRowViewModel { Title: "Practice reel" }))!;
        Assert.False(bar.IsEffectivelyVisible);

        ((CustomerEditRowViewModel)bar.DataContext!).EditLevelSyncProgress = 40;
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();

        Assert.True(bar.IsEffectivelyVisible);
        Assert.Equal(40, bar.Value);
        Assert.Empty(editor.Errors);
    }

    // An open edit's Media view lists the edit's video assets, each row with its sync state: a video not yet on this
    // machine offers its Start link. (The rows' asset lookup asks the remote check address over HTTP, which the
    // doubles don't answer, so the sign-out that follows is not checked here.)
    [AvaloniaFact]
    public void An_open_edits_media_view_lists_its_assets_with_their_sync_state()
    {
        using var editor = new SignedInEditor(signIn: false);
        editor.Server.Keep(new CustomerEdit
        {
            Id = "edit1", Title = "Practice reel", EditType = EditType.Custom, Created = DateTime.UtcNow, Updated = DateTime.UtcNow,
            Sport = new global::LanvaLix.DocumentRef { Id = "basketball" }, User = new global::LanvaLix.Security.UserRef { Id = "user" }, Segments = [], Bookmarks = [],
            MediaSources = [new MediaSource { MediaIdentifier = "asset1", SourceType = MediaSourceType.HyperAsset }]
        });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = RunUntil(() => editor.Text("Practice reel"))!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        pane.View = RunUntil(() => pane.Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Media))!;

        var media = RunUntil(() => editor.Window.GetVisualDescendants().OfType<DataGridRow>().FirstOrDefault(r => r.DataContext is AssetMediaSyncViewModel))!;
        Assert.Equal("asset1", ((AssetMediaSyncViewModel)media.DataContext!).AssetID);
        Assert.Contains(media.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Start" && t.IsEffectivelyVisible);
    }

    private static Pelberia.Editor.View.Dialogs.OptionsDialog OpenHotKeys(SignedInEditor editor)
    {
        var options = RunUntil(() => editor.MenuItem("Tools", "Options...").Command is { } command && command.CanExecute(null) ? command : null)!;
        options.Execute(null);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<OptionsDialogViewModel>().FirstOrDefault());
        var dialog = (Pelberia.Editor.View.Dialogs.OptionsDialog)editor.Dialogs.GetCurrentNavigationItem().Dialog;
        dialog.FindControl<TabControl>("PART_Tabs")!.SelectedIndex = 1;
        return dialog;
    }

    // The player's Full screen button, enabled once a clip is loaded (here a text slide the A hot key
    // added, double clicked), hides the status bar under the panes (the player docked), and pressed
    // again brings it back.
    [AvaloniaFact]
    public void The_players_full_screen_button_hides_the_status_bar_until_it_is_pressed_again()
    {
        using var editor = SignedIn();
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!.AcceptCommand.Execute(null);
        var slide = RunUntil(() => playlist.GetVisualDescendants().OfType<DataGridRow>().FirstOrDefault(r => r.Bounds.Width > 0 && r.DataContext is CustomerClipRowBaseViewModel))!;
        var cell = slide.TranslatePoint(new Point(10, slide.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseDown(cell, MouseButton.Left);
        editor.Window.MouseUp(cell, MouseButton.Left);
        editor.Window.MouseDown(cell, MouseButton.Left);
        editor.Window.MouseUp(cell, MouseButton.Left);
        var fullScreen = editor.Window.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Full screen");
        var statusBar = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.OfflineIndicator>().Single().GetVisualParent()!;
        Assert.True(statusBar.IsVisible);

        Click(editor, RunUntil(() => fullScreen.IsEffectivelyEnabled ? fullScreen : null)!);
        Assert.NotNull(RunUntil(() => statusBar.IsVisible ? null : statusBar));
        Click(editor, RunUntil(() => fullScreen.IsEffectivelyEnabled ? fullScreen : null)!);
        Assert.NotNull(RunUntil(() => statusBar.IsVisible ? statusBar : null));
        Assert.Empty(editor.Errors);
    }

    // The chat cell of an open edit's playlist row is the clip's new-message button: pressed, its box sends the message
    // typed to the clip's chat thread on the servers.
    [AvaloniaFact]
    public void A_playlist_rows_new_message_button_sends_to_the_clips_thread()
    {
        using var editor = SignedInWithClip();
        var compose = OpenClipChat(editor);

        compose.MessageEditor.CurrentMessage = "Box out";
        compose.MessageEditor.SendMessageCommand.Execute().Subscribe();

        var calls = editor.Server.Calls;
        var sent = RunUntil(() => { lock (calls) return calls.SelectMany(c => c.Args).OfType<ChatMessage>().FirstOrDefault(m => m.Text == "Box out"); });
        Assert.Equal(("edit1", "clip1"), (sent?.EditId, sent?.ClipId));
        // The row's chat cell then shows it as the thread's last message (the edit's message stats reach the rows).
        Assert.NotNull(RunUntil(() => editor.Window.GetVisualDescendants().OfType<DataGridRow>().Select(r => r.DataContext)
            .OfType<CustomerClipRowBaseViewModel>().FirstOrDefault(c => c.LastMessageText?.EndsWith("Box out") == true)));
        Assert.Empty(editor.Errors);
    }

    // A message deleted from a clip's chat leaves its thread (the data layer reports the delete by the message's id alone).
    [AvaloniaFact]
    public void A_message_deleted_from_a_clips_chat_leaves_its_thread()
    {
        using var editor = SignedInWithClip();
        var compose = OpenClipChat(editor);
        var message = RunUntil(() => compose.SelectedMessages?.Messages.FirstOrDefault(m => m.Text == "Nice cut"))!;

        compose.SelectedMessages.DeleteMessageCommand.Execute(message).Subscribe();

        Assert.NotNull(RunUntil(() => compose.SelectedMessages.Messages.Count == 0 ? compose : null));
        Assert.Empty(editor.Errors);
    }

    private static SignedInEditor SignedInWithClip()
    {
        var editor = new SignedInEditor(signIn: false);
        editor.Server.Grant("clip_messaging");
        editor.Server.Keep(new ChatMessage { Id = "message1", Text = "Nice cut", EditId = "edit1", ClipId = "clip1", Created = DateTime.UtcNow, Owner = new global::LanvaLix.OwnerRef { Id = "user" } });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        editor.Server.Keep(new EditorPlaylist { Items = new global::LanvaLix.PagedResponse<EditorClip>([new EditorClip
        {
            CustomerClip = new CustomerClip { Id = "clip1", Title = "Drill", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new ClipTimings { StartOut = 1000 } },
            Tags = []
        }], 1) });
        return editor;
    }

    // Opens Practice reel and presses its clip's new-message button in the playlist's chat column.
    private static Pelberia.Editor.ViewModel.Messages.ComposeNewMessageViewModel OpenClipChat(SignedInEditor editor)
    {
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel && g.GetVisualDescendants().OfType<DataGridRow>().Any()))!;
        var clip = RunUntil(() => ((PlaylistPanelViewModel)playlist.DataContext!).ItemsProxy.OfType<CustomerClipRowBaseViewModel>().FirstOrDefault(c => c.Id == "clip1"))!;
        playlist.ScrollIntoView(clip, playlist.Columns.Single(c => c.Header as string == "Chat"));
        var button = RunUntil(() => playlist.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageButton>()
            .FirstOrDefault(b => b.Flyout != null && b.IsEffectivelyVisible && b.IsEffectivelyEnabled && b.Bounds.Width > 0 && b.DataContext == clip))!;
        // A press opens the row's message box, whose content is the row's compose view model; on a row not yet
        // picked the first press may only pick it. While the edit still loads the button is disabled and a press
        // goes past it, so the presses wait for it to be enabled.
        var flyout = (Flyout)button.Flyout!;
        Click(editor, button);
        if (!flyout.IsOpen)
            Click(editor, button);
        Assert.True(flyout.IsOpen);
        var compose = RunUntil(() => ((Control)flyout.Content!).DataContext as Pelberia.Editor.ViewModel.Messages.ComposeNewMessageViewModel);
        Assert.Same(clip.ComposeNewMessageViewModel, compose);
        return compose!;
    }

    // The player's full screen fills the window with the docked player: the menu and the other panes hide
    // until Full screen is pressed again.
    [AvaloniaFact]
    public void The_players_full_screen_fills_the_window_with_the_player_until_it_is_pressed_again()
    {
        using var editor = SignedIn();
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!.AcceptCommand.Execute(null);
        var slide = RunUntil(() => playlist.GetVisualDescendants().OfType<DataGridRow>().FirstOrDefault(r => r.Bounds.Width > 0 && r.DataContext is CustomerClipRowBaseViewModel))!;
        var cell = slide.TranslatePoint(new Point(10, slide.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseDown(cell, MouseButton.Left);
        editor.Window.MouseUp(cell, MouseButton.Left);
        editor.Window.MouseDown(cell, MouseButton.Left);
        editor.Window.MouseUp(cell, MouseButton.Left);
        var fullScreen = editor.Window.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Full screen");
        var player = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Media.MediaPlayerHost>().Single();
        var menu = editor.Window.GetVisualDescendants().OfType<Pelberia.Editor.View.Controls.MainMenu>().Single();
        var content = (Visual)editor.Window.Content!;

        Click(editor, RunUntil(() => fullScreen.IsEffectivelyEnabled ? fullScreen : null)!);
        Assert.NotNull(RunUntil(() => player.Bounds.Size == content.Bounds.Size ? player : null));
        Assert.False(menu.IsVisible);
        Assert.Equal(WindowState.FullScreen, editor.Window.WindowState);

        Click(editor, fullScreen);
        Assert.NotNull(RunUntil(() => menu.IsVisible && player.Bounds.Width < content.Bounds.Width ? player : null));
        Assert.True(editor.Text("Practice reel")!.IsEffectivelyVisible);
        Assert.Empty(editor.Errors);
    }

    // The Custom Edits folder pane's New Folder names a folder under the picked one, which is stored with that parent
    // (it was stored without one, so it came back at the top after the next load).
    [AvaloniaFact]
    public void New_folder_stores_the_folder_under_the_picked_folder()
    {
        using var editor = SignedIn();
        var folders = ((MainWindowViewModel)editor.Window.DataContext!).CustomEditsPanel.EditsFolders;
        folders.SelectedFolder = RunUntil(() => folders.GetFolder("folder1"));

        folders.AddNewFolderCommand!.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<EnterFolderNameDialogViewModel>().FirstOrDefault())!;
        dialog.Name = "Opponents";
        dialog.AcceptCommand.Execute(null);

        var added = RunUntil(() => folders.GetFolder("folder1")!.Folders.FirstOrDefault(f => f.Name == "Opponents"));
        Assert.Equal("folder1", ((Pelberia.Data.EditorFolderState)added!.Model.FolderState).Data.ParentFolder?.Id);
        Assert.Empty(editor.Errors);
    }

    // A timeline row's Save row as Custom Edit makes a custom edit of the row's clips, which opens in an edit pane
    // (it was made of a kind no view opens, so its pane reported that the edit failed to open).
    [AvaloniaFact]
    public void Save_row_as_custom_edit_opens_the_new_custom_edit()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        DependencyResolver.Container.GetService<IEventManager>().Raise<CreateNewEditEvent, EditDataEventArgs>(
            new EditDataEventArgs(EditType.TeamSourceEdit) { Title = "Harbor City vs Bayside" });
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        pane.View = RunUntil(() => pane.Views.FirstOrDefault(v => v.ViewType == PresentationViewType.Timeline))!;
        var timeline = RunUntil(() => pane.View.Content is TimelineContentViewViewModel { TimelinePanel.IsLoading: false } t ? t.TimelinePanel : null)!;
        var menu = DependencyResolver.CreateInstance<Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu.TimelineRowContextMenuViewModel>(
            timeline, new List<Pelberia.Client.Controls.Timeline.RowViewModel>());

        menu.Items.Single(i => i.Text == "Save row as Custom Edit").Command!.Execute(null);

        var saved = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel is DynamicPaneViewModel p && p != pane && p.View?.IsInitialized == true ? p : null)!;
        Assert.Equal(EditType.CustomEdit, saved.Edit.Data.EditType);
        var settled = DateTime.UtcNow.AddSeconds(1);
        RunUntil(() => DateTime.UtcNow > settled ? saved : null);
        Assert.Empty(editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>());
        Assert.Empty(editor.Errors);
    }

    // A clip copied into an open edit's playlist (its clip menu's Add clip to edit, a copying drop) is stored with the
    // edit (it was only put in the grid, so it had no id and was gone when the edit opened again).
    [AvaloniaFact]
    public void A_clip_copied_into_an_open_edits_playlist_is_stored_with_the_edit()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        RunUntil(() => pane.View?.IsInitialized == true ? pane : null);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        var panel = (PlaylistPanelViewModel)playlist.DataContext!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!.AcceptCommand.Execute(null);
        var slide = RunUntil(() => panel.ItemsProxy.OfType<CustomerClipRowBaseViewModel>().SingleOrDefault(r => !string.IsNullOrEmpty(r.Id)))!;

        panel.CopyContentRowsRequest(new ClipsSelectionData<Pelberia.Editor.Model.Content.Interfaces.IMediaContent>([slide], panel.GetDescriptor(), false), panel.GetDescriptor(), false);

        Assert.NotNull(RunUntil(() => panel.ItemsProxy.OfType<CustomerClipRowBaseViewModel>().FirstOrDefault(r => r != slide && !string.IsNullOrEmpty(r.Id))));
        Assert.Empty(editor.Errors);
    }

    // View > Zoom In scales the main window's content a tenth up, and Zoom Out back.
    [AvaloniaFact]
    public void View_zoom_in_scales_the_main_windows_content()
    {
        using var editor = SignedIn();
        var host = editor.Window.GetVisualDescendants().OfType<LayoutTransformControl>().First();
        var width = host.Child!.Bounds.Width;

        editor.MenuItem("View", "Zoom In").Command!.Execute(null);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.Equal(1.1, ((Avalonia.Media.ScaleTransform)host.LayoutTransform!).ScaleX, 3);
        Assert.Equal(width / 1.1, host.Child.Bounds.Width, tolerance: 1);

        editor.MenuItem("View", "Zoom Out").Command!.Execute(null);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.Equal(width, host.Child.Bounds.Width, tolerance: 1);
        Assert.Empty(editor.Errors);
    }

    // View > Theater Mode gives the player's row of the panes the theater mode's height (0.83 of it, the edit's row
    // 0.17), and leaving it gives the rows their standard heights again.
    [AvaloniaFact]
    public void View_theater_mode_gives_the_players_row_the_most_height_and_full_screen_toggles()
    {
        using var editor = SignedIn();
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!.AcceptCommand.Execute(null);
        var slide = RunUntil(() => playlist.GetVisualDescendants().OfType<DataGridRow>().FirstOrDefault(r => r.Bounds.Width > 0 && r.DataContext is CustomerClipRowBaseViewModel))!;
        Click(editor, slide, clicks: 2);
        var rows = editor.Window.GetVisualDescendants().OfType<Grid>().Single(g => g.Name == "PaneRows").RowDefinitions;
        var standard = rows[0].Height;
        var theater = editor.MenuItem("View", "Theater Mode");

        RunUntil(() => theater.Command!.CanExecute(null) ? theater : null)!.Command!.Execute(null);
        Assert.NotNull(RunUntil(() => rows[0].Height == new GridLength(0.83, GridUnitType.Star) ? rows : null));
        Assert.Equal(new GridLength(0.17, GridUnitType.Star), rows[^1].Height);

        theater.Command!.Execute(null);
        Assert.NotNull(RunUntil(() => rows[0].Height == standard ? rows : null));

        // View > Full Screen runs the same kind of toggle action under its menu's name.
        var menu = (AppMenuViewModel)editor.MenuItem("View", "Full Screen").DataContext!;
        menu.ViewFullScreenCommand.Execute(null);
        Assert.NotNull(RunUntil(() => menu.IsFullScreenMode ? menu : null));
        menu.ViewFullScreenCommand.Execute(null);
        Assert.NotNull(RunUntil(() => menu.IsFullScreenMode ? null : menu));
        Assert.Empty(editor.Errors);
    }

    // A user's slide layout template (its title moved low, as "Save slide as template..." keeps it), one title shape.
    private const string LowTitleLayout = """{"version":"2.0","canvasMaxPoint":{"x":960.0,"y":540.0},"textOverlays":[{"data":{"type":"TitleSlideTextBox","bounds":{"bottom":485.0,"right":920.0,"top":245.0,"left":0.0},"shapeConfiguration":{"$type":"TitleSlideTextBoxShapeConfiguration","$value":{"role":"Title","horizontalAlignment":"Center","verticalAlignment":"Bottom","color":{"green":255,"red":255,"alpha":255,"blue":255},"text":"","fontSize":30,"familyName":"Arial","wrapText":true,"displayForFullClip":true}},"id":"3c196a7c-2e1d-4541-a0d1-4ffc80215802"}}]}""";

    // Opens the Practice reel and adds a text slide by the A hot key, picking the named layout template in the Add text
    // slide dialog when one is given; returns the playlist and the new slide's row.
    private static (PlaylistPanelViewModel Panel, CustomerClipRowBaseViewModel Row) AddTextSlide(SignedInEditor editor, string title, string? template = null)
    {
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var playlist = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        var panel = (PlaylistPanelViewModel)playlist.DataContext!;
        Click(editor, playlist);
        editor.Window.KeyPressQwerty(PhysicalKey.A, RawInputModifiers.None);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
        dialog.ContentTitle = title;
        if (template != null)
        {
            dialog.SelectedSlideLayoutTemplate = RunUntil(() => dialog.SlideLayoutTemplates.FirstOrDefault(t => t.SlideLayoutTemplateItem.Title == template));
        }
        dialog.AcceptCommand.Execute(null);
        return (panel, RunUntil(() => panel.ItemsProxy.FirstOrDefault(r => r.Title == title))!);
    }

    private static Pelberia.Client.Skia.Shapes.Interfaces.IShape? ShownTitle(Pelberia.Client.Controls.TextOverlay.ViewModels.TextOverlayCanvasViewModel canvas, string title) =>
        canvas.IsVisible ? canvas.Shapes.Items.FirstOrDefault(s => s.IsVisible
            && s.Configuration is Pelberia.Client.Skia.Shapes.Interfaces.ITitleSlideTextBoxShapeConfiguration { Text: var text } && text == title) : null;

    // A layout template picked in the Add text slide dialog becomes the new slide's layout: played, its title shows
    // where the template puts it.
    [AvaloniaFact]
    public void A_text_slide_added_with_a_picked_layout_template_shows_the_templates_layout()
    {
        using var editor = SignedIn();
        var added = Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Interfaces.ISlideLayoutTemplatesRepository>().Add(Guid.NewGuid(), "Low title", LowTitleLayout);
        RunUntil(() => added.IsCompleted ? added : null);
        var (panel, slide) = AddTextSlide(editor, "Fast break", "Low title");

        panel.PlayItem(slide);
        var canvas = (Pelberia.Client.Controls.TextOverlay.ViewModels.TextOverlayCanvasViewModel)editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Client.Controls.Avalonia.SkiaCanvasHost>().Single().DataContext!;

        Assert.NotNull(RunUntil(() => ShownTitle(canvas, "Fast break") is { Bounds.Top: 245 } shape ? shape : null));
        Assert.Empty(editor.Errors);
    }

    // The canvas's "Change slide template..." on a playing slide writes the picked layout into the slide, and the
    // player shows it at once: the title moves where the template puts it.
    [AvaloniaFact]
    public void Change_slide_template_shows_the_picked_layout_on_the_player()
    {
        using var editor = SignedIn();
        var added = Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Interfaces.ISlideLayoutTemplatesRepository>().Add(Guid.NewGuid(), "Low title", LowTitleLayout);
        RunUntil(() => added.IsCompleted ? added : null);
        var (panel, slide) = AddTextSlide(editor, "Zone press");
        panel.PlayItem(slide);
        var canvas = (Pelberia.Editor.ViewModel.Dialogs.TextOverlays.TextOverlayCanvasViewModelEx)editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Client.Controls.Avalonia.SkiaCanvasHost>().Single().DataContext!;
        var before = RunUntil(() => ShownTitle(canvas, "Zone press"))!;
        Assert.NotEqual(245, before.Bounds.Top);

        canvas.ChangeSlideTemplateCommand.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
        dialog.SelectedSlideLayoutTemplate = RunUntil(() => dialog.SlideLayoutTemplates.FirstOrDefault(t => t.SlideLayoutTemplateItem.Title == "Low title"));
        dialog.AcceptCommand.Execute(null);

        Assert.NotNull(RunUntil(() => ShownTitle(canvas, "Zone press") is { Bounds.Top: 245 } shape ? shape : null));
        Assert.Empty(editor.Errors);
    }

    // The text overlay bar's Rectangle and Text tools, armed over a playing slide, draw their shapes (the outlined
    // rectangle, the editable text box): the shape factory refused the tools' own names for them.
    [AvaloniaFact]
    public void The_bars_rectangle_and_text_tools_draw_over_a_slide()
    {
        using var editor = SignedIn();
        var (panel, slide) = AddTextSlide(editor, "Zone press");
        panel.PlayItem(slide);
        var canvas = (Pelberia.Editor.ViewModel.Dialogs.TextOverlays.TextOverlayCanvasViewModelEx)editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Client.Controls.Avalonia.SkiaCanvasHost>().Single().DataContext!;
        var rectangle = RunUntil(() => canvas.TextOverlayMenuTools.FirstOrDefault(t => t.Name == "Rectangle"))!;

        foreach (var (tool, shape) in new[] { (rectangle, typeof(Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes.OutlinedRectangleShape)),
                     (canvas.TextOverlayMenuTools.Single(t => t.Name == "Text"), typeof(Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes.TextBoxEditableShape)) })
        {
            canvas.ToggleMenuCommand.Execute(new Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers.ToggleTextOverlayMenuParameter(tool, false));
            Assert.IsType(shape, canvas.CreateNewShape());
        }
        Assert.Empty(editor.Errors);
    }

    // The bar's Area tool draws a region click by click (the canvas never started the multi-point operation), and its
    // Telestrate tool (as the Telestrate command arms it) a live freehand stroke that follows the pointer: the factory
    // knew neither tool's name, and a new stroke had no path.
    [AvaloniaFact]
    public void The_bars_area_and_telestrate_tools_draw_over_a_slide()
    {
        using var editor = SignedIn();
        var (panel, slide) = AddTextSlide(editor, "Zone press");
        panel.PlayItem(slide);
        var canvas = (Pelberia.Editor.ViewModel.Dialogs.TextOverlays.TextOverlayCanvasViewModelEx)editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Client.Controls.Avalonia.SkiaCanvasHost>().Single().DataContext!;
        var area = RunUntil(() => canvas.TextOverlayMenuTools.FirstOrDefault(t => t.Name == "Area"))!;
        canvas.ToggleMenuCommand.Execute(new Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers.ToggleTextOverlayMenuParameter(area, false));
        RunUntil(() => canvas.IsEditing ? canvas : null);
        void Pointer(params (float X, float Y, Action<Pelberia.Client.Skia.Interfaces.MouseEventData> Handle)[] steps)
        {
            foreach (var (x, y, handle) in steps) handle(new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(x, y), isDragging: true));
        }
        // A drag gives the first side, a click the third corner, and a click on the first corner closes the region.
        Pointer((100, 100, canvas.HandleOnMouseDown), (200, 100, canvas.HandleOnMouseMove), (200, 100, canvas.HandleOnMouseUp), (150, 200, canvas.HandleOnMouseMove),
            (150, 200, canvas.HandleOnMouseDown), (150, 200, canvas.HandleOnMouseUp), (101, 101, canvas.HandleOnMouseMove), (101, 101, canvas.HandleOnMouseDown), (101, 101, canvas.HandleOnMouseUp));
        Assert.True(Assert.IsType<Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes.TextOverlayRegionShape>(canvas.Shapes.Items.Last()).IsValidLine);

        Assert.True(canvas.ChooseTool(Pelberia.Client.Skia.Primitives.ShapeType.Telestrate));
        Pointer((100, 100, canvas.HandleOnMouseDown), (140, 140, canvas.HandleOnMouseMove), (180, 180, canvas.HandleOnMouseMove), (180, 180, canvas.HandleOnMouseUp));
        var stroke = Assert.IsType<Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes.FreeHandDrawShape>(canvas.Shapes.Items.Last());
        Assert.True(stroke.IsLive && stroke.Path.PointCount > 1);
        Assert.Empty(editor.Errors);
    }

    // A saved layout template picked for two slides is stored once: the servers' id comes back to it, so the picks
    // update it rather than store it again (and the dialog lists it once at the next start).
    [AvaloniaFact]
    public void A_template_picked_twice_is_stored_once()
    {
        using var editor = SignedIn();
        var added = Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.ViewModel.Interfaces.ISlideLayoutTemplatesRepository>().Add(Guid.NewGuid(), "Low title", LowTitleLayout);
        RunUntil(() => added.IsCompleted ? added : null);
        AddTextSlide(editor, "Fast break", "Low title");
        AddTextSlide(editor, "Zone press", "Low title");

        int Sent(string method) { lock (editor.Server.Calls) return editor.Server.Calls.Where(c => c.Method == method && c.Args[0] is IEnumerable<global::LanvaLix.Editor.GenericItem>)
            .SelectMany(c => (IEnumerable<global::LanvaLix.Editor.GenericItem>)c.Args[0]).Count(g => g.Name == "Low title"); }
        RunUntil(() => Sent("Update") >= 2 ? editor : null);
        Assert.Equal(1, Sent("Create"));
        Assert.Equal(2, Sent("Update"));
    }

    // A click on a tagging template's Name cell selects its row, as a click on its Creator cell does.
    [AvaloniaFact]
    public void Clicking_a_tagging_templates_name_selects_its_row()
    {
        using var editor = SignedIn();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        Click(editor, editor.Text("Tagging Templates")!);
        var name = RunUntil(() => editor.Text("Half court offense"))!;

        Click(editor, name);

        Assert.Equal("Half court offense", viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow?.Title);
        Assert.Empty(editor.Errors);
    }

    // The view shown in an open edit's pane is its active panel, the one left not: after a switch from the Playlist to the
    // Sequencer, the playlist's actions (Add clip to edit, Delete...) no longer take its selected clips.
    [AvaloniaFact]
    public void The_view_switched_away_from_is_no_longer_the_active_panel()
    {
        using var editor = SignedIn();
        var row = editor.Text("Practice reel")!;
        Click(editor, row);
        Click(editor, row);
        var grid = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!;
        // A click in the playlist makes it the active panel.
        Click(editor, grid);
        var playlist = RunUntil(() => grid.DataContext is PlaylistPanelViewModel { IsActivePanel: true } p ? p : null)!;

        Click(editor, RunUntil(() => editor.Text("Sequencer"))!);

        Assert.NotNull(RunUntil(() => playlist.IsActivePanel ? null : playlist));
        Assert.Empty(editor.Errors);
    }

    // A group slide saved from another view of the edit (its Playlist) comes to the Sequencer as an added clip; its row
    // keeps the clip's saved id, so a later reorder of the edit's clips (a reload's) finds every row.
    [AvaloniaFact]
    public void A_clip_added_elsewhere_keeps_its_id_in_the_sequencer()
    {
        using var editor = SignedIn();
        var sequencer = OpenSequencerWithAClip(editor);
        const System.Reflection.BindingFlags inner = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        IEnumerable<CustomerClipRowBaseViewModel> Rows() => (IEnumerable<CustomerClipRowBaseViewModel>)typeof(ContentPanelBaseViewModel).GetProperty("Items", inner)!.GetValue(sequencer)!;
        RunUntil(() => Rows().FirstOrDefault());
        var group = new Pelberia.Data.CustomerClipState(new EditorClip
        {
            CustomerClip = new CustomerClip { Id = "group1", Title = "Shooting", IsGroup = true, Edit = new global::LanvaLix.DocumentRef { Id = "edit1" } },
            Tags = []
        });

        typeof(SequencerPanelViewModel).GetMethod("OnClipArrangementChanged", inner)!.Invoke(sequencer, [Pelberia.Data.CustomerClipOperation.Add([group])]);

        Assert.Equal("group1", Rows().Single(r => r.Title == "Shooting").GetModel().Data.CustomerClip.Id);
        Assert.Empty(editor.Errors);
    }

    // A clip pasted with the Sequencer's Ungrouped row selected asks for a new group slide, which takes the title
    // entered in that dialog.
    [AvaloniaFact]
    public void A_clip_pasted_on_a_selected_sequencer_row_makes_a_group_slide_with_the_title_entered()
    {
        using var editor = SignedIn();
        var sequencer = OpenSequencerWithAClip(editor);
        var clip = RunUntil(() => sequencer.ItemsProxy.FirstOrDefault())!;
        DependencyResolver.Get<Pelberia.Editor.ViewModel.Interfaces.IClipRowsClipboard>().SetClips([clip.GetModel()]);
        RunUntil(() => sequencer.Timeline.Rows.FirstOrDefault())!.IsSelected = true;

        sequencer.PasteClipsCommand.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
        dialog.ContentTitle = "Fast breaks";
        dialog.AcceptCommand.Execute(null);

        Assert.NotNull(RunUntil(() => sequencer.ItemsProxy.FirstOrDefault(r => r.IsGroup && r.Title == "Fast breaks")));
        Assert.Empty(editor.Errors);
    }

    // The Sequencer view of an edit without group slides draws one Ungrouped row, however many loads queued their
    // rebuild while it opened (each load clears the rows and queues its rebuild behind the one before it).
    [AvaloniaFact]
    public async Task The_sequencer_draws_an_edits_ungrouped_row_once_after_two_queued_loads()
    {
        var tags = Pelberia.Tests.VideoExpress.LoginViewModelTests.Fake<Pelberia.Client.Controls.Tagging.Hierarchy.ITagHierarchyRepository>(out _,
            (m, _) => m.Name == "Get" ? Array.Empty<Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy>() : null);
        var bridge = new CustomEditSequencerBridge(new CustomerEdit(), tags, null!);
        var timeline = new Pelberia.Client.Controls.Timeline.TimelineViewModel(new Pelberia.Tests.ImmediateSchedulers());
        await bridge.Init(Array.Empty<CustomerClipRowBaseViewModel>(), timeline);

        await Task.WhenAll(bridge.Arrange(), bridge.Arrange());

        Assert.Equal(["Ungrouped"], timeline.Rows.Select(r => r.Title));
    }

    // File > Import > Import video: the dialog's info button (beside its title) and Express's open the app's info dialogs.
    [AvaloniaFact]
    public void The_import_video_dialogs_info_buttons_open_the_apps_info_dialogs()
    {
        using var editor = SignedIn();
        var importVideo = editor.MenuItem("File", "Import").Items.OfType<MenuItem>()
            .Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.ImportVideoShortMenu);
        RunUntil(() => importVideo.Command is { } command && command.CanExecute(importVideo.CommandParameter) ? command : null)!.Execute(importVideo.CommandParameter);
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<CreateImportEditDialogViewModel>().FirstOrDefault());
        var window = Assert.IsAssignableFrom<Pelberia.Themes.Avalonia.Controls.CustomWindow>(editor.Dialogs.GetCurrentNavigationItem().Dialog);
        var infoDialogs = DependencyResolver.Get<IInfoDialogProvider>();

        Assert.True(window.IsInfoButtonVisible);
        Assert.Same(infoDialogs.ShowInfoDialogCommand, window.ShowInfoDialogCommand);
        var express = RunUntil(() => window.GetVisualDescendants().OfType<Button>()
            .FirstOrDefault(b => Equals(b.CommandParameter, Pelberia.Editor.Model.Configuration.InfoDialogKind.ExpressImport)))!;
        Assert.True(express.IsVisible);
        Assert.Same(infoDialogs.ShowInfoDialogCommand, express.Command);
        Assert.Empty(editor.Errors);
    }

    // Opens Practice reel, holding one clip, in its Sequencer view.
    private static SequencerPanelViewModel OpenSequencerWithAClip(SignedInEditor editor)
    {
        editor.Server.Keep(new EditorPlaylist { Items = new global::LanvaLix.PagedResponse<EditorClip>([new EditorClip
        {
            CustomerClip = new CustomerClip { Id = "clip1", Title = "First basket", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new ClipTimings { StartIn = 1000, StartOut = 5000 } },
            Tags = []
        }], 1) });
        var edits = ((MainWindowViewModel)editor.Window.DataContext!).CustomEditsPanel;
        edits.SelectedItem = edits.ItemsProxy.Single(r => r.Title == "Practice reel");
        edits.EditRowDoubleClickCommand.Execute(null);
        Click(editor, RunUntil(() => editor.Text("Sequencer"))!);
        return RunUntil(() => editor.Window.GetVisualDescendants().Select(v => (v as StyledElement)?.DataContext)
            .OfType<SequencerContentViewViewModel>().FirstOrDefault()?.TimelinePanel)!;
    }

    private static SignedInEditor SignedIn()
    {
        var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        RunUntil(() => editor.Text("Practice reel"));
        return editor;
    }

    // Clicks twice make a double click, the second at once after the first (as a user's), whatever the dispatcher holds.
    private static void Click(SignedInEditor editor, Visual target, MouseButton button = MouseButton.Left, int clicks = 1)
    {
        var point = target.TranslatePoint(new Point(target.Bounds.Width / 2, target.Bounds.Height / 2), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        for (var i = 0; i < clicks; i++)
        {
            editor.Window.MouseDown(point, button);
            editor.Window.MouseUp(point, button);
        }
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
    }
}
