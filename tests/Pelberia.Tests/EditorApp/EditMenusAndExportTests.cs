/*
 * Drives the signed-in editor window headlessly through real pointer, keyboard and command paths
 * to check a tagging canvas's right-click menus and the edit export dialog. Each test gets a
 * signed-in editor, either from SignedIn or from a SignedInEditor whose sign-in it finishes by
 * hand, seeds the fake server through Keep, and polls the UI with RunUntil until the wanted
 * control or view model shows up. The export tests share one chain: OpenMediaClip writes a short
 * video into the local video cache with ffmpeg and seeds a playlist over it, OpenPracticeReel
 * opens that playlist, and Export points the export dialog at a fresh temp folder and presses OK.
 * Tests remove the folders they create, and the tagging tests dispose their canvas before the
 * editor is disposed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// A tagging canvas's right-click menu, and the export of an edit's clips.
public class EditMenusAndExportTests
{
    // A right click on a tagging template's canvas opens the canvas menu (its hot keys, background and links).
    [AvaloniaFact]
    public void A_right_click_on_a_tagging_canvas_opens_its_menu()
    {
        using var editor = SignedIn();
        // The window's data context is the main view model, which owns the panel groups the tests
        // read and set.
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // Single throws if the New submenu has no item, or more than one, whose header equals the
        // tagging template string.
        var item = editor.MenuItem("File", "New").Items.OfType<MenuItem>().Single(m => (string?)m.Header == Pelberia.Editor.ViewModel.Resources.Strings.TaggingTemplateMenu);
        // Running the item's command with its own parameter does what a click on it would do.
        item.Command!.Execute(item.CommandParameter);
        // The new template opens as the selected panel of the top-right group; RunUntil waits
        // until it is there and has the tagging template type.
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        // The presenter inside the TaggingCanvas takes the clicks; a zero width means it is not
        // laid out yet, and a null ContextMenuProvider leaves no menu to open.
        var canvas = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>())
            .FirstOrDefault(p => p.Bounds.Width > 0 && p.ContextMenuProvider != null))!;

        // Click presses and releases at the presenter's centre, then runs queued UI jobs.
        Click(editor, canvas, MouseButton.Right);

        // The menu is not in the window's own tree but in a Popup held in the provider's frame, so
        // it is looked up there and polled until it appears.
        var menu = RunUntil(() => canvas.ContextMenuProvider.SkiaViewPresenterFrame.Children.OfType<Popup>().Select(p => p.Child).OfType<ContextMenu>().FirstOrDefault())!;
        // Only the first two items are checked, so items after them may change without failing the
        // test.
        Assert.Equal(["Display Hotkeys", "Background Color"], menu.Items.OfType<MenuItem>().Take(2).Select(i => (string?)i.Header));
        Assert.Empty(editor.Errors);
        // The canvas is disposed by hand before the using statement disposes the editor at the
        // method's end.
        pane.TaggingCanvas.Dispose();
    }

    // A right click on a shape drawn on a template opens its menu, whose Set tags lists the tag categories (the
    // basketball hierarchy's Outcomes and their tags); a tag checked there is set on the shape.
    [AvaloniaFact]
    public void Set_tags_in_a_tagging_shapes_menu_sets_the_tag_checked_on_the_shape()
    {
        // The user's sport is basketball, whose tag hierarchy gives the menu its tag categories.
        using var editor = new SignedInEditor(signIn: false);
        // One document reference serves as the Sport's id and as the League's Sport, so the league
        // belongs to this sport.
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        // Both records are kept on the fake server before sign-in is finished, so that the sign-in
        // that follows can find them.
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        // With signIn set to false the editor stops at the login dialog, the last one open, and
        // the test completes it itself.
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        // A navigation to the redirect URI carrying a code is what the browser would report once
        // the user has signed in.
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        // The message box that follows sign-in is closed so the main window can be used.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        // The first template row appears only once the panel has loaded its items, so it is polled
        // before it is selected and opened.
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var canvas = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>())
            .FirstOrDefault(p => p.Bounds.Width > 0 && p.ContextMenuProvider != null))!;
        // The shape is created in editing mode at canvas point (40, 40); the last entry of Shapes
        // is taken as the new one.
        pane.TaggingCanvas.IsEditing = true;
        pane.TaggingCanvas.CreateNewShapeAtLocation(Pelberia.Client.Skia.Primitives.ShapeType.ManualClip, new SkiaSharp.SKPoint(40, 40));
        var shape = pane.TaggingCanvas.Shapes.Last();

        pane.TaggingCanvas.IsEditing = false;
        // Editing is switched off and the queued UI jobs are run so the canvas has settled before
        // the pointer events arrive.
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        // The canvas's scale and scroll offsets turn the shape's canvas coordinates into presenter
        // coordinates.
        var (scale, scroll) = (pane.TaggingCanvas.Scale, (Pelberia.Client.Controls.Operations.IScrollContext)pane.TaggingCanvas);
        // Presenter x is MidX times scale minus the horizontal offset; for example a MidX of 60 at
        // scale 2 with offset 10 gives 110, which is then translated into window coordinates.
        var point = canvas.TranslatePoint(new Point(shape.Bounds.MidX * scale.X - scroll.HorizontalOffset, shape.Bounds.MidY * scale.Y - scroll.VerticalOffset), editor.Window)!.Value;
        // The move comes before the press so that the pointer is over the shape when the right
        // button goes down and up.
        editor.Window.MouseMove(point);
        editor.Window.MouseDown(point, MouseButton.Right);
        editor.Window.MouseUp(point, MouseButton.Right);
        var menu = RunUntil(() => canvas.ContextMenuProvider.SkiaViewPresenterFrame.Children.OfType<Popup>().Select(p => p.Child).OfType<ContextMenu>().FirstOrDefault())!;
        // Single requires exactly one item headed Set tags in the shape's menu.
        var setTags = menu.Items.OfType<MenuItem>().Single(i => (string?)i.Header == "Set tags");
        // Opening the submenu builds its custom popup content, which is read through
        // MenuItemPopupBehavior rather than through the item's Items.
        setTags.IsSubMenuOpen = true;
        // Categories are menu items found among the popup content's logical descendants; they
        // appear once the tag hierarchy is loaded, hence the polling.
        var outcomes = RunUntil(() => Pelberia.Themes.Avalonia.Controls.MenuItemPopupBehavior.GetCustomPopupContent(setTags)?
            .GetLogicalDescendants().OfType<MenuItem>().FirstOrDefault(i => (string?)i.Header == "Outcomes"))!;
        outcomes.IsSubMenuOpen = true;
        // The tag check boxes are found among visual descendants, so the Outcomes popup has to be
        // opened and laid out first.
        var assist = RunUntil(() => Pelberia.Themes.Avalonia.Controls.MenuItemPopupBehavior.GetCustomPopupContent(outcomes)?
            .GetVisualDescendants().OfType<CheckBox>().FirstOrDefault(c => (string?)c.Content == "Assist"))!;
        // The check box is set directly and the assertion follows with no polling, so the tag has
        // to reach the shape at once.
        assist.IsChecked = true;

        // The shape's configuration is cast to its tag view to read the tags set on it.
        Assert.Contains(((Pelberia.Client.Controls.Tagging.ViewModels.IShapeTagConfiguration)shape.Configuration).Tags, t => t.Name == "Assist");
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // Set tags' Add User Tag box keeps the keys a click gives it, also once the menu selects the item that holds it (the
    // pointer resting on it): the name typed there and Enter set that user tag on the shape.
    [AvaloniaFact]
    public void A_user_tag_typed_after_a_click_on_the_Add_User_Tag_box_is_set_on_the_shape()
    {
        using var editor = new SignedInEditor(signIn: false);
        var basketball = new global::LanvaLix.DocumentRef { Id = "570aaedc46c5d11de0f8c0bc" };
        editor.Server.Keep(new global::LanvaLix.Sport.Sport { Id = basketball.Id, Name = "Basketball" });
        editor.Server.Keep(new global::LanvaLix.Sport.League { Id = "league", Iid = 12, Name = "League", Sport = basketball });
        var login = (IdentityServerLoginDialogViewModel)editor.Dialogs.GetAllDialogs().Last();
        login.OnBrowserNavigated(new Uri(login.RedirectUri + "?code=signed-in"));
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var canvas = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>())
            .FirstOrDefault(p => p.Bounds.Width > 0 && p.ContextMenuProvider != null))!;
        // The same shape setup as the Set tags test: a ManualClip shape at (40, 40), created while
        // editing and right-clicked at its centre.
        pane.TaggingCanvas.IsEditing = true;
        pane.TaggingCanvas.CreateNewShapeAtLocation(Pelberia.Client.Skia.Primitives.ShapeType.ManualClip, new SkiaSharp.SKPoint(40, 40));
        var shape = pane.TaggingCanvas.Shapes.Last();
        pane.TaggingCanvas.IsEditing = false;
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        var (scale, scroll) = (pane.TaggingCanvas.Scale, (Pelberia.Client.Controls.Operations.IScrollContext)pane.TaggingCanvas);
        var point = canvas.TranslatePoint(new Point(shape.Bounds.MidX * scale.X - scroll.HorizontalOffset, shape.Bounds.MidY * scale.Y - scroll.VerticalOffset), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        editor.Window.MouseDown(point, MouseButton.Right);
        editor.Window.MouseUp(point, MouseButton.Right);
        var menu = RunUntil(() => canvas.ContextMenuProvider.SkiaViewPresenterFrame.Children.OfType<Popup>().Select(p => p.Child).OfType<ContextMenu>().FirstOrDefault())!;
        menu.Items.OfType<MenuItem>().Single(i => (string?)i.Header == "Set tags").IsSubMenuOpen = true;
        // The box is searched for across the whole menu's logical tree by its watermark; a zero
        // width means it is not laid out yet.
        var box = RunUntil(() => menu.GetLogicalDescendants().OfType<TextBox>().FirstOrDefault(b => b.Watermark == "Add User Tag" && b.Bounds.Width > 0))!;
        // Key input goes to the top level holding the box, which for a popup need not be the
        // editor window.
        var root = TopLevel.GetTopLevel(box)!;

        // Focus is given the way a pointer click gives it, which is the case the box has to
        // survive.
        box.Focus(NavigationMethod.Pointer);
        // What the menu does once the pointer rests on the box: it selects the menu item that holds it.
        box.FindAncestorOfType<MenuItem>()!.IsSelected = true;
        // The text goes to the focused element, so it reaches the box only if the item's selection
        // left focus there.
        root.KeyTextInput("Fast break");
        // Enter commits the typed name as a user tag.
        root.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);

        // Asserted with no polling, so the tag has to be on the shape once Enter has been handled.
        Assert.Contains(((Pelberia.Client.Controls.Tagging.ViewModels.IShapeTagConfiguration)shape.Configuration).Tags, t => t.Name == "Fast break");
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // Rename in a tagging shape's menu shows the shape's text in its box; the text typed there becomes the shape's.
    [AvaloniaFact]
    public void Rename_in_a_tagging_shapes_menu_renames_the_shape()
    {
        // This editor signs in on its own; only the message box after sign-in remains to be
        // closed.
        using var editor = new SignedInEditor();
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var canvas = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>())
            .FirstOrDefault(p => p.Bounds.Width > 0 && p.ContextMenuProvider != null))!;
        pane.TaggingCanvas.IsEditing = true;
        pane.TaggingCanvas.CreateNewShapeAtLocation(Pelberia.Client.Skia.Primitives.ShapeType.ManualClip, new SkiaSharp.SKPoint(40, 40));
        var shape = pane.TaggingCanvas.Shapes.Last();
        pane.TaggingCanvas.IsEditing = false;
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        var (scale, scroll) = (pane.TaggingCanvas.Scale, (Pelberia.Client.Controls.Operations.IScrollContext)pane.TaggingCanvas);
        var point = canvas.TranslatePoint(new Point(shape.Bounds.MidX * scale.X - scroll.HorizontalOffset, shape.Bounds.MidY * scale.Y - scroll.VerticalOffset), editor.Window)!.Value;
        editor.Window.MouseMove(point);
        editor.Window.MouseDown(point, MouseButton.Right);
        editor.Window.MouseUp(point, MouseButton.Right);
        var menu = RunUntil(() => canvas.ContextMenuProvider.SkiaViewPresenterFrame.Children.OfType<Popup>().Select(p => p.Child).OfType<ContextMenu>().FirstOrDefault())!;
        var rename = menu.Items.OfType<MenuItem>().Single(i => (string?)i.Header == "Rename");
        rename.IsSubMenuOpen = true;
        // The rename box is the first TextBox in the Rename item's custom popup content, polled
        // until that content is built.
        var box = RunUntil(() => Pelberia.Themes.Avalonia.Controls.MenuItemPopupBehavior.GetCustomPopupContent(rename)?
            .GetLogicalDescendants().OfType<TextBox>().FirstOrDefault())!;
        // The shape's configuration is read through its text view, the text the box edits.
        var text = (Pelberia.Client.Skia.Shapes.Interfaces.IShapeTextConfiguration)shape.Configuration;
        // The box opens holding the shape's current text.
        Assert.Equal(text.Text, box.Text);

        // Text is set directly, with no Enter and no change of focus.
        box.Text = "Pick and pop";

        // Checked at once, so each change in the box has to write through to the shape.
        Assert.Equal("Pick and pop", text.Text);
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // The export dialog's OK with Clips (MP4) exports the edit's clips into the folder named under its location:
    // a media clip whose file is in the video cache becomes video/1.mp4 there (the Vid SDK tool's stand-in hands it to ffmpeg).
    [AvaloniaFact]
    public void OK_on_the_export_dialog_exports_the_edits_clips_into_its_folder()
    {
        using var editor = SignedIn();
        // Clips (MP4) is chosen with the Editor destination as its command parameter.
        var (export, root) = ExportMediaClip(editor, "Clips (MP4)", Pelberia.Editor.Model.Enums.ExportDestination.Editor);

        // The folder the dialog names: the edit's title, numbered where the location it opened with (the last export's) holds one.
        Assert.NotNull(RunUntil(() => File.Exists(Path.Combine(root, export.EditFolder!, "video", "1.mp4")) ? root : null));
        Assert.Empty(editor.Errors);
        // The temp root and everything exported into it are removed.
        Directory.Delete(root, true);
    }

    // Clips (MP4) exports a text slide of the edit as its own video: the slide is the file after the media clip's.
    [AvaloniaFact]
    public void OK_on_the_export_dialog_exports_a_text_slide_as_its_video()
    {
        using var editor = SignedIn();
        // A clip with no media sources, the text slide, ordered 2 and ending at 2000 under
        // StartOut.
        var slide = new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip { Id = "slide1", Title = "Second half", Order = 2, Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new global::LanvaLix.Editor.ClipTimings { StartOut = 2000 }, MediaSources = [] },
            Tags = []
        };
        // The slide is passed as an extra clip, so the seeded playlist holds the media clip and
        // then the slide.
        var pane = OpenMediaClip(editor, slide);
        var (export, root) = Export(editor, pane, "Clips (MP4)", Pelberia.Editor.Model.Enums.ExportDestination.Editor);

        // The slide has to come out as 2.mp4 in the same video folder.
        Assert.NotNull(RunUntil(() => File.Exists(Path.Combine(root, export.EditFolder!, "video", "2.mp4")) ? root : null));
        Assert.Empty(editor.Errors);
        Directory.Delete(root, true);
    }

    // Copy of Edit writes the edit file with the media clip's file in it: its progress dialog reports the export available.
    [AvaloniaFact]
    public void Copy_of_edit_writes_the_edit_file_with_its_clips_media()
    {
        using var editor = SignedIn();
        // Copy of Edit goes with the Library destination.
        var (export, root) = ExportMediaClip(editor, "Copy of Edit", Pelberia.Editor.Model.Enums.ExportDestination.Library);

        // The progress dialog stays listed, and is polled until it reports that it has completed.
        var progress = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportMediaDialogViewModel>().FirstOrDefault(d => d.Completed))!;
        Assert.Equal(Pelberia.Editor.Services.Content.Interfaces.ExportResult.Success, progress.Result);
        // The edit file lies directly under root, named after the dialog's EditFolder with the
        // .sstedit extension.
        Assert.True(File.Exists(Path.Combine(root, export.EditFolder + ".sstedit")));
        Assert.Empty(editor.Errors);
        Directory.Delete(root, true);
    }

    // Import edit of a Copy of Edit file opens a temp edit whose Playlist auto-saves it; its Sequencer, chosen in the pane,
    // then opens the saved edit (the pane takes the id the save gave) without the "Failed to Load Edit" message and shows
    // the clip in its row, also when the clips come while the UI thread is busy (the rows' view takes them on that thread).
    [AvaloniaFact]
    public void An_imported_edit_opens_in_the_sequencer_after_its_auto_save()
    {
        using var editor = SignedIn();
        // The edit file is written first by the same Copy of Edit export.
        var (export, root) = ExportMediaClip(editor, "Copy of Edit", Pelberia.Editor.Model.Enums.ExportDestination.Library);
        // Waiting for the export to complete keeps the import from reading a half-written file.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportMediaDialogViewModel>().FirstOrDefault(d => d.Completed));
        // The import is started by publishing the import event through the editor's event manager.
        Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>().GetEvent<Pelberia.Editor.Model.Events.ImportEditEvent>()
            .Publish(new Pelberia.Editor.Model.Events.ImportEditEventArgs(Path.Combine(root, export.EditFolder + ".sstedit")));
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // The imported edit's pane is any dynamic pane in these three groups whose edit is not the
        // original edit1 and whose view is initialized.
        var pane = RunUntil(() => new[] { viewModel.BottomLeftPanelGroup, viewModel.BottomRightPanelGroup, viewModel.TopRightPanelGroup }
            .SelectMany(g => g.Panels).OfType<DynamicPaneViewModel>().FirstOrDefault(p => p.Edit?.Data.Id != "edit1" && p.View?.IsInitialized == true))!;
        // A playlist view with an EditId shows that the auto-save has given the edit its id.
        RunUntil(() => pane.Views.Select(v => v.Content).OfType<PlaylistContentViewViewModel>().FirstOrDefault(c => c.EditId != null));

        // The Sequencer's clips come while the UI thread is busy, as it is while the edit's first view still loads.
        editor.Server.Answering = method =>
        {
            // Only the first GetPlaylist call is slowed; the handler removes itself so later calls
            // answer at once.
            if (method != "GetPlaylist") return;
            editor.Server.Answering = null;
            // The wait is released from inside the posted job, so the server answers only while
            // the UI thread is already held by the one-second sleep; this works only because the
            // handler runs off the UI thread, where Wait would never return.
            using var busy = new ManualResetEventSlim();
            Avalonia.Threading.Dispatcher.UIThread.Post(() => { busy.Set(); Thread.Sleep(1000); });
            busy.Wait();
        };
        // Choosing the Sequencer view is what sends the playlist request that the handler slows.
        pane.View = pane.Views.Single(v => v.Content is SequencerContentViewViewModel);
        var sequencer = (SequencerContentViewViewModel)pane.View.Content;

        // Whichever comes first wins: the failure message box, or the pane once the first timeline
        // row has incidents; Assert.Same then fails if it was the message box.
        var shown = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault(m => m.Message?.Contains("prevented this edit") == true)
            ?? (object?)(sequencer.TimelinePanel.Timeline.Rows.FirstOrDefault()?.Incidents.Count > 0 ? pane : null));
        Assert.Same(pane, shown);
        Assert.Empty(editor.Errors);
        Directory.Delete(root, true);
    }

    // With a clip selected, the export dialog switched to a choice without selected clips (Copy of Edit here, CSV only where
    // the user may export playlist data) and back to Clips (MP4) shows its content choice again (the list is rebuilt then).
    [AvaloniaFact]
    public void The_export_dialogs_content_choice_shows_again_after_a_switch_of_destination()
    {
        using var editor = SignedIn();
        // The seeded playlist holds one media clip, whose row is selected below before the export
        // dialog opens.
        var pane = OpenMediaClip(editor);
        // The playlist panel view model is found through the data context of the GridView that
        // shows it.
        var panel = (PlaylistPanelViewModel)RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!.DataContext!;
        var row = RunUntil(() => panel.ItemsProxy.OfType<MediaClipRowViewModel>().FirstOrDefault())!;
        // Clearing first leaves exactly one clip selected.
        panel.SelectedItems.Clear();
        panel.SelectedItems.Add(row);
        pane.ExportEditCommand.Execute(null);
        var export = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault())!;
        // The dialog's view is taken from the current navigation item so its radio buttons and
        // combo box can be reached.
        var dialog = RunUntil(() => editor.Dialogs.GetCurrentNavigationItem()?.Dialog as Pelberia.Editor.View.Dialogs.ExportEditDialog)!;

        // Each radio button's command takes its destination as parameter: first away to Copy of
        // Edit, then back to Clips (MP4).
        foreach (var (choice, destination) in new[] { ("Copy of Edit", Pelberia.Editor.Model.Enums.ExportDestination.Library), ("Clips (MP4)", Pelberia.Editor.Model.Enums.ExportDestination.Editor) })
        {
            RunUntil(() => dialog.GetVisualDescendants().OfType<RadioButton>().FirstOrDefault(r => (string?)r.Content == choice))!.Command!.Execute(destination);
        }

        // Single fails if the dialog shows no content combo box, or more than one, after the
        // switch back.
        var box = dialog.GetVisualDescendants().OfType<ComboBox>().Single();
        // The combo's selection has to match the content the view model holds.
        Assert.Equal(export.ExportContent, RunUntil(() => box.SelectedItem as Pelberia.Editor.ViewModel.Dialogs.ExportContentViewModel)?.ExportContent);
    }

    // Edit... on a media clip of an open edit's playlist opens the clip's auto title dialog, and the text overlay
    // given there becomes the clip's.
    [AvaloniaFact]
    public void Edit_on_a_playlist_media_clip_sets_its_text_overlay_through_the_auto_title_dialog()
    {
        using var editor = SignedIn();
        // The returned pane is not needed; the playlist panel is found in the window below.
        OpenMediaClip(editor);
        var panel = (PlaylistPanelViewModel)RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.GridView>()
            .FirstOrDefault(g => g.DataContext is PlaylistPanelViewModel))!.DataContext!;
        var row = RunUntil(() => panel.ItemsProxy.OfType<MediaClipRowViewModel>().FirstOrDefault())!;
        panel.SelectedItems.Clear();
        panel.SelectedItems.Add(row);

        // The command works on the panel's selected rows, here the single media clip row.
        panel.EditAutoTitleCommand.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<AutoTitleDialogViewModel>().FirstOrDefault())!;
        dialog.SimpleTextOverlay = "Watch the corner";
        // Accept is polled until it can execute, since it may not be enabled at once after the
        // overlay is set.
        RunUntil(() => dialog.AcceptCommand.CanExecute(null) ? dialog : null)!.AcceptCommand.Execute(null);

        // Rows are read again and polled, so the overlay may reach the row after the dialog has
        // closed.
        Assert.NotNull(RunUntil(() => panel.ItemsProxy.OfType<MediaClipRowViewModel>().FirstOrDefault(r => r.SimpleTextOverlay == "Watch the corner")));
        Assert.Empty(editor.Errors);
    }

    // The Practice reel holds a media clip whose file is in the video cache; its export dialog, pointed at a new
    // location, is accepted with the given choice.
    private static (ExportEditDialogViewModel, string) ExportMediaClip(SignedInEditor editor, string choice, Pelberia.Editor.Model.Enums.ExportDestination destination) =>
        Export(editor, OpenMediaClip(editor), choice, destination);

    // The Practice reel opened over a media clip whose file is in the video cache, and the clips given after it.
    private static DynamicPaneViewModel OpenMediaClip(SignedInEditor editor, params global::LanvaLix.Editor.EditorClip[] more)
    {
        // The cache folder comes from the editor's storage locator, the place it looks for cached
        // video files.
        var cache = Pelberia.Editor.DependencyResolver.Container.GetService<Pelberia.Editor.Services.Interfaces.IStorageLocator>().LocalVideoCache;
        // CreateDirectory does nothing if the folder already exists.
        Directory.CreateDirectory(cache);
        // ffmpeg, which has to be on the path, writes a 2-second 160x120 test pattern at 25 fps,
        // and -y overwrites an earlier file.
        using (var ffmpeg = System.Diagnostics.Process.Start("ffmpeg", ["-loglevel", "error", "-y", "-f", "lavfi", "-i", "testsrc=duration=2:size=160x120:rate=25", "-pix_fmt", "yuv420p", Path.Combine(cache, "drill.mp4")]))
        {
            // The process is awaited so the video file is complete before any clip points at it.
            ffmpeg.WaitForExit();
        }
        var clip = new global::LanvaLix.Editor.EditorClip
        {
            CustomerClip = new global::LanvaLix.Editor.CustomerClip
            {
                // Clip1 belongs to edit1 and ends at 1000 under StartOut; its media identifier
                // ends with drill.mp4, the file name written into the cache.
                Id = "clip1", Title = "Drill", Edit = new global::LanvaLix.DocumentRef { Id = "edit1" }, Timings = new global::LanvaLix.Editor.ClipTimings { StartOut = 1000 },
                MediaSources = [new global::LanvaLix.Editor.MediaSource { MediaIdentifier = "http://localhost/delivery/a1/drill.mp4", SourceType = global::LanvaLix.Editor.MediaSourceType.File }]
            },
            Tags = []
        };
        // The media clip always comes first, and the total equals the number of items, for example
        // 2 when one slide is given.
        editor.Server.Keep(new global::LanvaLix.Editor.EditorPlaylist { Items = new global::LanvaLix.PagedResponse<global::LanvaLix.Editor.EditorClip>([clip, .. more], 1 + more.Length) });
        // The reel is opened only after the playlist is kept, so its view loads these clips.
        return OpenPracticeReel(editor);
    }

    // Copy of Edit of a linked playlist's stream clip, once its media sync has cached the asset's stream, writes the
    // edit file with the stream's segments over the clip's range.
    [AvaloniaFact]
    public void Copy_of_edit_writes_a_stream_clips_segments()
    {
        using var editor = SignedIn();
        var container = Pelberia.Editor.DependencyResolver.Container;
        // The playlist is read synchronously from the fake server's client, and its clip list is
        // replaced below.
        var playlist = (global::LanvaLix.Editor.BasketballPlaylist)editor.Server.Client.Editor.Playlists.Get("playlist1", default).GetAwaiter().GetResult().Result;
        playlist.Clips = [new global::LanvaLix.Editor.BasketballPlaylistClip
        {
            // One clip lasting 4000, on one angle whose only asset has an event from 1 to 5
            // seconds, inside the 8-second stream written below.
            Id = "event1", Iid = 1, Order = 1, Duration = 4000, Game = new global::LanvaLix.Sport.GameRef { Id = "game1", Date = DateTime.UtcNow },
            Angles = [new global::LanvaLix.Assets.VideoAngle { Angle = new global::LanvaLix.BasicMonikerRef { Name = "Clips" }, VideoSources = [new global::LanvaLix.Assets.HyperAsset
            {
                Asset = new global::LanvaLix.Assets.AssetRef { AssetId = "asset1" },
                EventTimings = [new global::LanvaLix.Assets.EventTiming { StartTime = TimeSpan.FromSeconds(1), EndTime = TimeSpan.FromSeconds(5) }]
            }] }]
        }];
        // The asset's stream as its download leaves it in the video cache.
        var master = container.GetService<Pelberia.Client.Media.Core.Lookup.ILocalStoragePathBuilderFactory>().Create(false).GetMasterPlaylistPath("asset1");
        Directory.CreateDirectory(Path.GetDirectoryName(master)!);
        // ffmpeg writes an 8-second MPEG-TS test pattern next to the master playlist.
        using (var ffmpeg = System.Diagnostics.Process.Start("ffmpeg", ["-loglevel", "error", "-y", "-f", "lavfi", "-i", "testsrc=duration=8:size=160x120:rate=25", "-f", "mpegts", Path.Combine(Path.GetDirectoryName(master)!, "video.ts")]))
        {
            ffmpeg.WaitForExit();
        }
        // The master playlist names one variant, index.m3u8.
        File.WriteAllText(master, "#EXTM3U\n#EXT-X-STREAM-INF:BANDWIDTH=5665,RESOLUTION=160x120\nindex.m3u8\n");
        // The variant lists video.ts as a single 8-second segment and ends the list, which makes
        // the stream complete.
        File.WriteAllText(Path.Combine(Path.GetDirectoryName(master)!, "index.m3u8"), "#EXTM3U\n#EXT-X-TARGETDURATION:8\n#EXTINF:8.000,\nvideo.ts\n#EXT-X-ENDLIST\n");
        // The fake configuration answers CustomUriScheme with the scheme the URI below uses, and
        // null for every other member.
        var settings = Pelberia.Tests.VideoExpress.LoginViewModelTests.Fake<Pelberia.Editor.Services.Interfaces.IAppConfigurationService>(out _, (m, _) => m.Name == "get_CustomUriScheme" ? "pelberiaeditor" : null);
        // The URI handler is built from the editor's own services and handles an OpenEdit link for
        // playlist1, which opens that playlist in a pane.
        new Pelberia.Editor.Services.UriHandler(container.GetService<Pelberia.Editor.Infrastructure.Events.IEventManager>(), container.GetService<Pelberia.Client.Communication.Interfaces.ICommServiceDataDeserializer>(),
            container.GetService<Pelberia.Editor.Services.ActivePanelManager>(), settings, container.GetService<Pelberia.Data.IUserContext>(), container.GetService<Pelberia.Client.IFileSystemHelper>())
            .Handle("pelberiaeditor:OpenEdit?playlistId=playlist1");
        // The linked playlist opens as the selected panel of the bottom-left group.
        var pane = RunUntil(() => ((MainWindowViewModel)editor.Window.DataContext!).BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        var rows = RunUntil(() => pane.Views.Select(v => v.Content).OfType<PlaylistPanelViewModel>().FirstOrDefault())!;
        // A stream clip row shows that the playlist's clip has loaded.
        RunUntil(() => rows.ItemsProxy.OfType<StreamClipRowViewModel>().FirstOrDefault());

        // The export starts only once the pane's view is initialized.
        var (export, root) = Export(editor, RunUntil(() => pane.View?.IsInitialized == true ? pane : null)!, "Copy of Edit", Pelberia.Editor.Model.Enums.ExportDestination.Library);

        // The export's progress dialog is polled until it reports that it has completed, then its
        // result is checked.
        var progress = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportMediaDialogViewModel>().FirstOrDefault(d => d.Completed))!;
        Assert.Equal(Pelberia.Editor.Services.Content.Interfaces.ExportResult.Success, progress.Result);
        // The edit file is read as a zip archive.
        using var edit = System.IO.Compression.ZipFile.OpenRead(Path.Combine(root, export.EditFolder + ".sstedit"));
        // At least one entry ending in .ts shows that stream segments were written into the edit.
        Assert.Contains(edit.Entries, e => e.FullName.EndsWith(".ts"));
        Directory.Delete(root, true);
        // The stream's cache folder is removed too, along with the temp root.
        Directory.Delete(Path.GetDirectoryName(master)!, true);
    }

    private static (ExportEditDialogViewModel, string) Export(SignedInEditor editor, DynamicPaneViewModel pane, string choice, Pelberia.Editor.Model.Enums.ExportDestination destination)
    {
        // Each export gets a new temp folder, so earlier exports cannot change the folder name the
        // dialog picks.
        var root = Directory.CreateTempSubdirectory("editor-export-").FullName;
        // The pane's export command opens the export dialog.
        pane.ExportEditCommand.Execute(null);
        var export = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<ExportEditDialogViewModel>().FirstOrDefault())!;
        // The root is set on the view model before the choice and OK are made.
        export.RootPath = root;
        var dialog = RunUntil(() => editor.Dialogs.GetCurrentNavigationItem()?.Dialog as Pelberia.Editor.View.Dialogs.ExportEditDialog)!;
        // The radio button for the choice is polled until the dialog's view has built it, then its
        // command runs with the destination.
        RunUntil(() => dialog.GetVisualDescendants().OfType<RadioButton>().FirstOrDefault(r => (string?)r.Content == choice))!.Command!.Execute(destination);

        // OK is polled until its command can execute, then run.
        RunUntil(() => dialog.GetVisualDescendants().OfType<Button>().FirstOrDefault(b => (string?)b.Content == "OK" && b.Command?.CanExecute(null) == true))!.Command!.Execute(null);
        // The view model is returned so callers can read EditFolder, the folder or file name the
        // export used.
        return (export, root);
    }

    private static DynamicPaneViewModel OpenPracticeReel(SignedInEditor editor)
    {
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // The Practice reel row is found by its text in the window.
        var row = editor.Text("Practice reel")!;
        // Two clicks on the row, each ending with the queued UI jobs run, open the reel.
        Click(editor, row);
        Click(editor, row);
        // The reel opens as the selected panel of the bottom-left group.
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as DynamicPaneViewModel)!;
        // The pane is returned only once its view is initialized, so callers can use its commands
        // and views.
        return RunUntil(() => pane.View?.IsInitialized == true ? pane : null)!;
    }

    private static SignedInEditor SignedIn()
    {
        // This editor signs in on its own.
        var editor = new SignedInEditor();
        // The message box shown after sign-in is closed so the window can take input.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        // Waiting for the Practice reel row means the library has loaded before any test opens it.
        RunUntil(() => editor.Text("Practice reel"));
        return editor;
    }

    private static void Click(SignedInEditor editor, Visual target, MouseButton button = MouseButton.Left)
    {
        // The target's centre in its own coordinates is translated into the window's; the
        // null-forgiving operator means a target outside the window throws.
        var point = target.TranslatePoint(new Point(target.Bounds.Width / 2, target.Bounds.Height / 2), editor.Window)!.Value;
        // The move comes first so the target is under the pointer before the button goes down and
        // up.
        editor.Window.MouseMove(point);
        editor.Window.MouseDown(point, button);
        editor.Window.MouseUp(point, button);
        // Queued UI jobs are run so the handlers of the click have finished before the caller goes
        // on.
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
    }
}
