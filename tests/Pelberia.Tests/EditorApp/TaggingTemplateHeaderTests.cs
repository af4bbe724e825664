/*
 * Exercises the tagging pane in the signed-in headless editor. It covers the header's Edit toggle
 * and drawing tools, template export to a file and import back, saving with Ctrl+S, and the
 * Tagging Templates tab's buttons that add, delete and place templates. Most tests open the first
 * template row, find controls by type, tooltip or bound command, and run their commands. They then
 * wait with RunUntil for the view model or the test server's recorded calls to change. The last
 * test builds a nested binary property list in memory and imports it as an SC code window without
 * any editor.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Claunia.PropertyList;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Editor.ViewModel;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The tagging pane's header over a template's canvas, the template's save, and its export to a file and import back.
public class TaggingTemplateHeaderTests
{
    // The header's Edit turns the canvas's edit mode on, its M tool draws manual clips, and the
    // template with its shape goes to a file and comes back from it as a new template on the server.
    [AvaloniaFact]
    public async Task The_header_edits_the_canvas_and_the_template_is_exported_and_imported()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        // Opening needs a selected row, so the first one is taken once the list has loaded.
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        // The header is looked up in the visual tree; its buttons are then searched among its
        // logical descendants.
        var header = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.Header>().FirstOrDefault())!;

        var edit = RunUntil(() => header.GetLogicalDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageToggleButton>().FirstOrDefault(b => (string?)b.Content == "Edit"))!;
        // Runs the toggle's bound command with its parameter, as a click would.
        edit.Command!.Execute(edit.CommandParameter);
        // RunUntil needs a non-null result, so the flag is turned into a string or null.
        Assert.True(RunUntil(() => pane.TaggingCanvas.IsEditing ? "editing" : null) != null);
        // The manual clip tool is the visible radio button whose tooltip reads Draw Manual Clip.
        var manualClip = RunUntil(() => header.GetLogicalDescendants().OfType<RadioButton>().FirstOrDefault(b => (string?)ToolTip.GetTip(b) == "Draw Manual Clip" && b.IsEffectivelyVisible))!;
        manualClip.Command!.Execute(manualClip.CommandParameter);
        Assert.Equal(ShapeType.ManualClip, pane.TaggingCanvas.NewShapeType);
        // The command both sets the canvas's new shape type and leaves the tool's radio button
        // checked.
        Assert.True(manualClip.IsChecked);
        // Waits for the canvas's bitmap presenter to be laid out with width before a shape is
        // created.
        RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>()).FirstOrDefault(p => p.Bounds.Width > 0));
        pane.TaggingCanvas.CreateNewShapeAtLocation(ShapeType.ManualClip, new SkiaSharp.SKPoint(40, 40));

        // A fresh temp folder per run; the file name without its extension is the title the import
        // is expected to give, "Half court offense".
        var file = Path.Combine(Directory.CreateTempSubdirectory("tagging-export-").FullName, "Half court offense.ssttmpl");
        await viewModel.Tagging.ExportTemplateToFileAsync(pane, file);
        var imported = await viewModel.Tagging.ImportTemplateFromFileAsync(file);

        Assert.Equal("Half court offense", imported?.Title);
        // The imported template's data must equal the whole file text unchanged.
        Assert.Equal(File.ReadAllText(file), imported!.Data);
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
        // Removes the temp folder together with the exported file.
        Directory.Delete(Path.GetDirectoryName(file)!, true);
    }

    // In a narrow window the tagging pane beside the player keeps its share of the row: the header's
    // Edit (which turns edit mode on) and Undock stand inside the window.
    [AvaloniaFact]
    public void The_tagging_panes_header_stays_inside_a_narrow_window()
    {
        using var editor = new SignedInEditor();
        // Set before the template opens, so the pane is laid out in a window 1100 wide.
        editor.Window.Width = 1100;
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var header = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.Header>().FirstOrDefault())!;
        // Edit is taken only once it has width; Undock is then read at once with Single, which
        // throws unless exactly one button matches.
        var edit = RunUntil(() => header.GetLogicalDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageToggleButton>().FirstOrDefault(b => (string?)b.Content == "Edit" && b.Bounds.Width > 0))!;
        var undock = header.GetLogicalDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageButton>().Single(b => (string?)ToolTip.GetTip(b) == "Undock");

        edit.Command!.Execute(edit.CommandParameter);
        RunUntil(() => pane.TaggingCanvas.IsEditing ? "editing" : null);
        // Runs queued UI jobs so the header is laid out for edit mode before the buttons are
        // measured.
        Dispatcher.UIThread.RunJobs();

        foreach (var button in new Control[] { edit, undock })
        {
            // Each button's top-right corner is mapped into window coordinates, and its X may not
            // pass the client width.
            Assert.True(Avalonia.VisualExtensions.TranslatePoint(button, new Avalonia.Point(button.Bounds.Width, 0), editor.Window)!.Value.X <= editor.Window.ClientSize.Width);
        }
        Assert.True(pane.TaggingCanvas.IsEditing);
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // A label drawn with the header's L tool goes to a template file as the file form's text box shape
    // and comes back from it as a label.
    [AvaloniaFact]
    public async Task A_label_drawn_on_the_canvas_is_exported_and_imported_as_a_label()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var header = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.Header>().FirstOrDefault())!;
        // Edit mode is set on the view model directly here, not through the header.
        pane.TaggingCanvas.IsEditing = true;
        var label = RunUntil(() => header.GetLogicalDescendants().OfType<RadioButton>().FirstOrDefault(b => (string?)ToolTip.GetTip(b) == "Draw Label" && b.IsEffectivelyVisible))!;
        label.Command!.Execute(label.CommandParameter);
        RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>()).FirstOrDefault(p => p.Bounds.Width > 0));
        // Draws with whatever shape type the L tool set, so the new shape is the tool's own.
        pane.TaggingCanvas.CreateNewShapeAtLocation(pane.TaggingCanvas.NewShapeType, new SkiaSharp.SKPoint(40, 200));

        var file = Path.Combine(Directory.CreateTempSubdirectory("tagging-label-").FullName, "Labels.ssttmpl");
        await viewModel.Tagging.ExportTemplateToFileAsync(pane, file);
        var imported = await viewModel.Tagging.ImportTemplateFromFileAsync(file);
        // The imported data is read back through the program's deserializer to see which shapes it
        // holds.
        var canvas = await Pelberia.Editor.DependencyResolver.Get<Pelberia.Client.Controls.Tagging.ViewModels.Persistence.ITaggingModelDeserializer>().Deserialize(imported!.Data);

        Assert.Contains("<TextBoxShape>", imported.Data);
        // The property pattern checks both the runtime type ButtonShape and its Label shape type.
        Assert.Contains(canvas!.Shapes, s => s is Pelberia.Client.Skia.Shapes.ButtonShape { ShapeType: ShapeType.Label });
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
        Directory.Delete(Path.GetDirectoryName(file)!, true);
    }

    // With no shape picked, the header's L tool makes the Style tab edit the tool's starting style:
    // a fill chosen there is the label prototype's fill.
    [AvaloniaFact]
    public void The_style_tab_edits_the_picked_tools_starting_style()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var header = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.Header>().FirstOrDefault())!;
        pane.TaggingCanvas.IsEditing = true;
        var label = RunUntil(() => header.GetLogicalDescendants().OfType<RadioButton>().FirstOrDefault(b => (string?)ToolTip.GetTip(b) == "Draw Label" && b.IsEffectivelyVisible))!;
        label.Command!.Execute(label.CommandParameter);

        // The fill editor becomes editable once the label tool is picked; the test waits for that
        // before setting orange.
        var fill = RunUntil(() => pane.TaggingCanvas.FillProperties is { IsEditable: true } f ? f : null)!;
        fill.Fill.Value = SkiaSharp.SKColors.Orange;

        // No shape is selected, so the fill can only have gone to the label prototype.
        Assert.False(pane.TaggingCanvas.HasSelection);
        // Waits for the change to reach the prototype before asserting it.
        RunUntil(() => pane.TaggingCanvas.LabelPrototypeConfiguration.Fill == SkiaSharp.SKColors.Orange ? "set" : null);
        Assert.Equal(SkiaSharp.SKColors.Orange, pane.TaggingCanvas.LabelPrototypeConfiguration.Fill);
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // The header's select tool draws nothing: a press on the canvas's empty space in edit mode starts
    // a selection instead of a new shape.
    [AvaloniaFact]
    public void The_select_tool_presses_the_empty_canvas_without_drawing()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var header = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.Header>().FirstOrDefault())!;
        // The canvas presenter must have a width before the mouse events are sent.
        RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Pelberia.Client.Controls.Avalonia.BitmapViewPresenter>()).FirstOrDefault(p => p.Bounds.Width > 0));
        pane.TaggingCanvas.IsEditing = true;
        var select = RunUntil(() => header.GetLogicalDescendants().OfType<RadioButton>().FirstOrDefault(b => (string?)ToolTip.GetTip(b) == "Drag to select" && b.IsEffectivelyVisible))!;
        select.Command!.Execute(select.CommandParameter);
        // Shape count before the press, compared again after the release.
        var shapes = pane.TaggingCanvas.Shapes.Count();

        // A press and release at the same point (300, 250) with no drag, sent straight to the view
        // model's handlers.
        pane.TaggingCanvas.HandleOnMouseDown(new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(300, 250)));
        pane.TaggingCanvas.HandleOnMouseUp(new Pelberia.Client.Skia.Interfaces.MouseEventData(new SkiaSharp.SKPoint(300, 250)));

        Assert.True(select.IsChecked);
        Assert.Equal(shapes, pane.TaggingCanvas.Shapes.Count());
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // The Tagging Templates tab's tool bar: its add button opens a new template in a tagging pane, and
    // its trash button deletes the picked template on the server once its confirmations are accepted.
    [AvaloniaFact]
    public void The_tabs_tool_bar_adds_a_template_and_deletes_the_picked_one()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        // Dismisses the first message box shown after sign-in, so the later lookups find the
        // delete confirmations instead.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<Pelberia.Editor.ViewModel.Dialogs.MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var panel = viewModel.TaggingTemplatesPanel;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = panel;
        var row = RunUntil(() => panel.ItemsProxy.FirstOrDefault())!;
        // Finds a tool bar button by the command it is bound to.
        Pelberia.Themes.Avalonia.Controls.ImageButton? Button(System.Windows.Input.ICommand command) => editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Themes.Avalonia.Controls.ImageButton>().FirstOrDefault(b => b.Command == command);
        var add = RunUntil(() => Button(panel.AddNewEntryCommand))!;
        var trash = RunUntil(() => Button(panel.DeleteEntryCommand))!;

        add.Command!.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        Assert.Equal("New Template", pane.Header.Title);
        // With nothing in SelectedItems the trash command cannot run; adding the row is what
        // enables it.
        Assert.False(trash.Command!.CanExecute(null));
        panel.SelectedItems.Add(row);

        trash.Command!.Execute(null);
        var confirm = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<Pelberia.Editor.ViewModel.Dialogs.MessageBoxViewModel>().FirstOrDefault())!;
        confirm.AcceptWithDialogResult(0);
        // The test server's template is another creator's, which a second confirmation names.
        var ofOthers = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<Pelberia.Editor.ViewModel.Dialogs.MessageBoxViewModel>().FirstOrDefault(d => d != confirm))!;
        Assert.Contains(row.Title, ofOthers.Message);
        ofOthers.AcceptWithDialogResult(0);

        // Both the row leaving the list and a DeleteForTeam call on the server are waited for
        // rather than asserted at once.
        Assert.NotNull(RunUntil(() => panel.ItemsProxy.Count == 0 ? panel : null));
        // Server.Calls is read while locked on itself.
        Assert.NotNull(RunUntil(() => { lock (editor.Server.Calls) return editor.Server.Calls.Any(c => c.Method == "DeleteForTeam") ? panel : null; }));
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // Ctrl+S on the canvas of an open template stores its shapes, one drawn there among them, as the
    // template's data on the server.
    [AvaloniaFact]
    public void Ctrl_S_on_the_canvas_stores_its_shapes_as_the_templates_data()
    {
        using var editor = new SignedInEditor();
        // The test server keeps a template with id template1, whose title the stored data is later
        // checked for.
        editor.Server.Keep(new global::LanvaLix.Config.TaggingTemplate { Id = "template1", Title = "Half court offense" });
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        // The canvas host is waited for and also kept, since it is focused later so Ctrl+S goes to
        // it.
        var canvasHost = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Control>()).FirstOrDefault(c => c.Name == "CanvasHost" && c.Bounds.Width > 0))!;
        pane.TaggingCanvas.IsEditing = true;
        pane.TaggingCanvas.CreateNewShapeAtLocation(ShapeType.ManualClip, new SkiaSharp.SKPoint(40, 40));

        canvasHost.Focus();
        // Sends S with the Control modifier as a physical key on a QWERTY layout.
        editor.Window.KeyPressQwerty(PhysicalKey.S, RawInputModifiers.Control);

        // Takes the first template passed to an Update call, reading the recorded calls under
        // their lock.
        var update = RunUntil(() => { lock (editor.Server.Calls) return editor.Server.Calls.Where(c => c.Method == "Update").Select(c => c.Args[0]).OfType<global::LanvaLix.Config.TaggingTemplate>().FirstOrDefault(); })!;
        Assert.Equal("template1", update.Id);
        // The template's name appears as an XML Name element in the data, and the text Untagged
        // must appear as well.
        Assert.Contains("<Name>Half court offense</Name>", update.Data);
        Assert.Contains("Untagged", update.Data);
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
    }

    // The tab's tool bar opens the selected template in the area each placement button names (here
    // the bottom left) and in a window of its own, and its toggles show where it is open.
    [AvaloniaFact]
    public void The_tabs_placement_buttons_open_the_template_there_and_show_where_it_is_open()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var panel = viewModel.TaggingTemplatesPanel;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = panel;
        panel.SelectedTemplateTableRow = RunUntil(() => panel.ItemsProxy.FirstOrDefault());
        // Finds a toggle button by the command it is bound to.
        Pelberia.Themes.Avalonia.Controls.ImageToggleButton? Toggle(System.Windows.Input.ICommand command) => editor.Window.GetVisualDescendants()
            .OfType<Pelberia.Themes.Avalonia.Controls.ImageToggleButton>().FirstOrDefault(b => b.Command == command);
        var lowerLeft = RunUntil(() => Toggle(panel.OpenTemplateAtBottomLeftCommand))!;

        lowerLeft.Command!.Execute(null);
        // The pane appears in the bottom-left group, not the top-right one.
        var pane = RunUntil(() => viewModel.BottomLeftPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        Assert.Equal("template1", pane.TemplateId);
        // The toggle's IsToggled is waited for, and the top-right flag must stay false.
        Assert.True(RunUntil(() => lowerLeft.IsToggled ? "toggled" : null) != null);
        Assert.False(panel.IsTopRightOpen);

        // Opening in a new window adds a TaggingTemplateDialogViewModel to the dialog stack.
        RunUntil(() => Toggle(panel.OpenTemplateInNewWindowCommand))!.Command!.Execute(null);
        var window = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<Pelberia.Editor.ViewModel.Dialogs.TaggingTemplateDialogViewModel>().FirstOrDefault())!;
        Assert.Equal("template1", window.ViewModel.TemplateId);
        // The template counts as open in both places at once: its own window and the bottom-left
        // pane.
        Assert.True(panel.IsExternalOpen && panel.IsBottomLeftOpen);
        Assert.Empty(editor.Errors);
        pane.TaggingCanvas.Dispose();
        // Each canvas opened, in the pane and in the window, is disposed.
        window.ViewModel.TaggingCanvas.Dispose();
    }

    // Open New Window on a template already open in a window of its own brings that window to the
    // front (a minimized one comes back) rather than opening another.
    [AvaloniaFact]
    public void Open_New_Window_on_a_template_open_in_a_window_brings_that_window_forward()
    {
        using var editor = new SignedInEditor();
        // Dismisses the first message box shown after sign-in.
        RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<Pelberia.Editor.ViewModel.Dialogs.MessageBoxViewModel>().FirstOrDefault())!.GoBack();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        var panel = viewModel.TaggingTemplatesPanel;
        // The tab is never shown; only a selected row is set before the command runs.
        panel.SelectedTemplateTableRow = RunUntil(() => panel.ItemsProxy.FirstOrDefault());
        var opened = new List<Window>();
        // A class handler records every window that opens, and disposing the subscription at the
        // end removes it.
        using var openedWindows = Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => opened.Add(w));
        panel.OpenTemplateInNewWindowCommand.Execute(null);
        var dialog = RunUntil(() => editor.Dialogs.GetAllDialogs().OfType<Pelberia.Editor.ViewModel.Dialogs.TaggingTemplateDialogViewModel>().FirstOrDefault())!;
        // The window is the opened one whose DataContext is the dialog view model.
        var window = RunUntil(() => opened.FirstOrDefault(w => w.DataContext == dialog))!;
        // Minimized, so the second run can be seen to restore it.
        window.WindowState = WindowState.Minimized;

        panel.OpenTemplateInNewWindowCommand.Execute(null);

        // The same window must return to Normal, and the stack must still hold a single template
        // dialog.
        Assert.NotNull(RunUntil(() => window.WindowState == WindowState.Normal ? window : null));
        Assert.Single(editor.Dialogs.GetAllDialogs().OfType<Pelberia.Editor.ViewModel.Dialogs.TaggingTemplateDialogViewModel>());
        Assert.Empty(editor.Errors);
        dialog.ViewModel.TaggingCanvas.Dispose();
    }

    // An SC code window's button whose hotkey is Shift+Return (key stored as "\r") keeps it as Shift+Enter on import.
    [Fact]
    public void An_SC_code_window_button_with_a_Shift_Return_hotkey_is_imported_with_Shift_Enter()
    {
        // UID values refer to entries of $objects by index, as in a keyed archive, where entry 0
        // is the $null marker.
        static UID Ref(ulong i) => new(i);
        // The inner archive: m_codeButtons points to an array holding one button, whose m_hotkey
        // leads to a key event with unmodified key "\r" and modifier bit 17, the AppKit Shift
        // flag.
        var inner = new NSDictionary
        {
            { "$top", new NSDictionary { { "m_codeButtons", Ref(1) } } },
            { "$objects", new NSArray(new NSString("$null"), new NSArray(Ref(2)),
                new NSDictionary { { "m_hotkey", Ref(3) } }, new NSDictionary { { "m_keyEvent", Ref(4) } },
                new NSDictionary { { "NSUnmodKeys", "\r" }, { "NSModifierFlags", 1 << 17 } }) },
        };
        // The outer archive carries the inner one, written as binary plist bytes, under payload in
        // its root object.
        var outer = new NSDictionary
        {
            { "$top", new NSDictionary { { "root", Ref(1) } } },
            { "$objects", new NSArray(new NSString("$null"),
                new NSDictionary { { "payload", new NSData(BinaryPropertyListWriter.WriteToArray(inner)) } }) },
        };

        // The importer is given only the outer archive's bytes.
        var window = Pelberia.Client.Import.TelteVel.CodeWindow.ScCodeWindowImporter.Import(BinaryPropertyListWriter.WriteToArray(outer));

        // The button's hotkey keys byte must equal Key.Enter, and the import must report no
        // warnings.
        Assert.Equal((byte)Pelberia.Client.Skia.Services.Key.Enter, window.Buttons.Single().PelberiaHotkey?.Keys);
        Assert.Empty(window.Warnings);
    }
}
