/*
 * Drives the signed-in editor in a headless Avalonia window. Each test opens the first tagging
 * template in the top-right pane, turns edit mode on, and checks the canvas side bar's editors and
 * the tool bar previews against the canvas view model. Each test waits with RunUntil for the
 * visual tree to catch up, changes either a control or the view model, and compares the other.
 * Every test ends by checking that the editor recorded no errors and disposing the canvas.
 * OpenTemplate holds the opening steps that most tests share.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Tagging.Avalonia.Controls;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;

using static Pelberia.Tests.EditorApp.MainWindowAfterSignInTests;

namespace Pelberia.Tests.EditorApp;

// The side bar's shape editors (Properties, Position, Text style) bound names the canvas view model
// holds under others (its ShapeTypeProperties, ActionConfiguration, ShapeProperties, TextProperties).
public class TaggingShapeEditorsTests
{
    [AvaloniaFact]
    public void The_side_bars_editors_show_and_change_the_selected_shape()
    {
        using var editor = new SignedInEditor();
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        // Opening needs a selected row, so the first one is taken once the list has loaded.
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        // The opened template shows up as the top-right group's selected panel.
        var pane = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!;
        var canvas = pane.TaggingCanvas;
        canvas.IsEditing = true;
        // Waits until the canvas host has been laid out with a non-zero width before a shape is
        // made.
        RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Control>()).FirstOrDefault(c => c.Name == "CanvasHost" && c.Bounds.Width > 0));
        // Makes a manual clip at point (40, 40); the last shape in the list is then taken as that
        // new clip.
        canvas.CreateNewShapeAtLocation(ShapeType.ManualClip, new SkiaSharp.SKPoint(40, 40));
        var shape = RunUntil(() => canvas.Shapes.LastOrDefault())!;
        canvas.SelectShape(shape);
        canvas.IsSideBarExpanded = true;
        canvas.SelectedPropertiesTab = TaggingPropertiesTabEnum.Properties;
        // Find ticks the headless render timer on every try, so layout and rendering move on
        // between tries, and returns the first visible control of type T that matches.
        T Find<T>(Func<T, bool> match) where T : Control => RunUntil(() =>
        {
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            return editor.Window.GetVisualDescendants().OfType<T>().FirstOrDefault(c => c.IsEffectivelyVisible && match(c));
        })!;

        // The first visible key entry box is taken as the hotkey box; a new clip's text is empty
        // or null.
        var hotkey = Find<KeyEntryTextBox>(_ => true);
        Assert.Equal("", hotkey.Text ?? "");
        // The type combo box is told apart by sitting inside the Properties editor, and its
        // selected item names the shape type.
        Assert.Equal("Manual Clip", (Find<ComboBox>(c => c.FindAncestorOfType<Pelberia.Client.Controls.Tagging.Editors.Properties>() != null).SelectedItem as TypesViewModel.TypeItem)?.Name);
        hotkey.KeyEntry = "R";
        // Setting KeyEntry on the control must reach the shape's action configuration as hotkey R.
        Assert.Equal("R", shape.ActionConfiguration()!.Hotkey.ToString());
        canvas.IsPositionGroupExpanded = true;
        // The Position group's text boxes in visual order; index 1 is the one bound to width, as
        // the assertion after it shows.
        var boxes = Find<Pelberia.Client.Controls.Tagging.Editors.Position>(_ => true).GetVisualDescendants().OfType<TextBox>().ToList();
        boxes[1].Text = "260";
        Assert.Equal(260, shape.Bounds.Width);

        canvas.SelectedPropertiesTab = TaggingPropertiesTabEnum.Style;
        canvas.IsTextStyleGroupExpanded = true;
        // The font size combo box is the Text style one whose selected item is a ushort, which
        // tells it from the others there.
        var size = Find<ComboBox>(c => c.FindAncestorOfType<Pelberia.Client.Controls.Tagging.Editors.TextStyle>() != null && c.SelectedItem is ushort);
        // The value is boxed as a ushort so it equals an item of that list.
        size.SelectedItem = (ushort)24;
        Assert.Equal(24, shape.TextConfiguration()!.FontSize);
        Assert.Empty(editor.Errors);
        // The canvas view model is disposed here; the editor itself is disposed by its using.
        canvas.Dispose();
    }

    // The tool bar's shape previews (M, A, L, S) bound FillColor, BorderTransparency, FontFamily and FontColor, which their
    // shape configurations (the tools' prototypes) hold as Fill, BorderColorTransparency, FamilyName and Color.
    [AvaloniaFact]
    public void The_tool_bars_preview_shows_the_tools_fill_and_text_colour()
    {
        using var editor = new SignedInEditor();
        var canvas = OpenTemplate(editor);
        // The manual clip tool's prototype style, whose values the M preview is expected to show.
        var style = canvas.ManualClipPrototypeConfiguration;
        // Waits for the M preview once its background is a solid colour brush.
        var preview = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Avalonia.Components.ButtonShapePresenter>()
            .FirstOrDefault(p => "M".Equals(p.Content) && p.Background is Avalonia.Media.ISolidColorBrush))!;
        // Colours are compared as 32-bit ARGB values: the SKColor cast to uint against the brush
        // colour's ToUInt32.
        Assert.Equal((uint)style.Fill, ((Avalonia.Media.ISolidColorBrush)preview.Background!).Color.ToUInt32());
        Assert.Equal((uint)style.Color, (preview.Foreground as Avalonia.Media.ISolidColorBrush)?.Color.ToUInt32());
        Assert.Equal(style.FamilyName, preview.FontFamily.Name);
        Assert.Empty(editor.Errors);
        canvas.Dispose();
    }

    // The Style tab's Bold, Italic and Underline (ImageCheckBox) had no template and drew nothing: they now draw their
    // geometry and are marked while checked, and checked they set the shape's text style.
    [AvaloniaFact]
    public void The_style_tabs_bold_box_shows_and_sets_bold()
    {
        using var editor = new SignedInEditor();
        var canvas = OpenTemplate(editor);
        RunUntil(() => editor.Window.GetVisualDescendants().OfType<Pelberia.Client.Controls.Tagging.Components.TaggingCanvas>()
            .SelectMany(t => t.GetVisualDescendants().OfType<Control>()).FirstOrDefault(c => c.Name == "CanvasHost" && c.Bounds.Width > 0));
        canvas.CreateNewShapeAtLocation(ShapeType.ManualClip, new SkiaSharp.SKPoint(40, 40));
        var shape = RunUntil(() => canvas.Shapes.LastOrDefault())!;
        canvas.SelectShape(shape);
        canvas.IsSideBarExpanded = true;
        canvas.SelectedPropertiesTab = TaggingPropertiesTabEnum.Style;
        canvas.IsTextStyleGroupExpanded = true;
        // The bold box is found by its tooltip, and only once it contains a drawn Path, so a box
        // that draws nothing is never returned.
        var bold = RunUntil(() =>
        {
            AvaloniaHeadlessPlatform.ForceRenderTimerTick();
            return editor.Window.GetVisualDescendants().OfType<Pelberia.Themes.Avalonia.Controls.ImageCheckBox>()
                .FirstOrDefault(c => c.IsEffectivelyVisible && "Bold".Equals(ToolTip.GetTip(c)) && c.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Path>().Any());
        })!;
        // The background before checking is kept, to show that the checked box looks different.
        var before = bold.Background;
        bold.IsChecked = true;
        // Both the shape's bold flag and a changed background must hold at the same time.
        Assert.NotNull(RunUntil(() => shape.TextConfiguration()!.IsBold && bold.Background != before ? bold : null));
        Assert.Empty(editor.Errors);
        canvas.Dispose();
    }

    // The side bar collapsed, then hidden by leaving edit mode and shown again, gets its column's width back when it
    // is expanded.
    [AvaloniaFact]
    public void The_side_bar_gets_its_width_back_after_hiding_while_collapsed()
    {
        using var editor = new SignedInEditor();
        var canvas = OpenTemplate(editor);
        canvas.IsSideBarExpanded = true;
        // The side bar is the visible expander named sidebar; its width is read from the grid
        // column it sits in.
        var sidebar = RunUntil(() => editor.Window.GetVisualDescendants().OfType<Expander>().FirstOrDefault(e => e.Name == "sidebar" && e.IsVisible))!;
        var column = ((Grid)sidebar.Parent!).ColumnDefinitions[Grid.GetColumn(sidebar)];
        // The expanded width is recorded before the collapse, hide and show sequence starts.
        var width = column.Width;
        // Order matters: the bar is collapsed first, then hidden and shown by leaving and entering
        // edit mode, and only then expanded.
        canvas.IsSideBarExpanded = false;
        canvas.IsEditing = false;
        canvas.IsEditing = true;
        canvas.IsSideBarExpanded = true;
        // The column must end with the same GridLength it had before, value and unit alike.
        Assert.Equal(width, column.Width);
        Assert.Empty(editor.Errors);
        canvas.Dispose();
    }

    /// <summary>
    /// Opens the first template in the top-right pane and turns edit mode on; the caller disposes
    /// the returned canvas.
    /// </summary>
    private static SharedHotkeyTaggingCanvasViewModel OpenTemplate(SignedInEditor editor)
    {
        var viewModel = (MainWindowViewModel)editor.Window.DataContext!;
        viewModel.TopLeftBottomPanelGroup.SelectedPanel = viewModel.TaggingTemplatesPanel;
        viewModel.TaggingTemplatesPanel.SelectedTemplateTableRow = RunUntil(() => viewModel.TaggingTemplatesPanel.ItemsProxy.FirstOrDefault());
        viewModel.TaggingTemplatesPanel.OpenSelectedTemplateInEditor.Execute(null);
        var canvas = RunUntil(() => viewModel.TopRightPanelGroup.SelectedPanel as Pelberia.Editor.ViewModel.ViewModel.Panels.Content.TaggingTemplateViewModel)!.TaggingCanvas;
        canvas.IsEditing = true;
        return canvas;
    }
}
