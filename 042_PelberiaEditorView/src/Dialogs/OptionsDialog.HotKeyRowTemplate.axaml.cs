/*
 * Builds in code the row template for the options dialog's hot key list. Each row shows either two
 * editable hot key buttons or a read-only run of system hot key segments, picked by the row's
 * IsSystemHotKey flag. BuildHotKeyRow stacks both layouts in one grid and lets opposite visibility
 * bindings choose between them. BuildHotKeyCell builds each button with its conflict marker.
 * Values bind to the row item, commands bind to the enclosing GridView's data context, and
 * converters, geometry and brushes come from the owning dialog's resources.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Controls;
using ShapePath = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class OptionsDialog : DialogBase
    {
        public OptionsDialog()
        {
            InitializeComponent();
            // The key handler is attached once per dialog instance, after the XAML content has
            // loaded.
            KeyDown += OnKeyDown;
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private partial class HotKeyRowTemplate
        {
            public static Control BuildHotKeyRow(OptionsDialog owner)
            {
                var root = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch };

                var hotKeysGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,12,*"),
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
                // Hidden for system hot keys, while systemSegments below binds the same flag
                // without Not. Both children share the root grid's single cell, so exactly one of
                // them is visible at a time.
                hotKeysGrid.Bind(Visual.IsVisibleProperty, new Binding("IsSystemHotKey") { Converter = BoolConverters.Not });
                hotKeysGrid.Children.Add(BuildHotKeyCell(owner, 0, "IsHotKeyChanged", "AssignHotKeyCommand", "HotKey",
                    "HasHotKeyConflict", "HotKeyConflictMessage", () => BuildHotKeyContent(owner)));
                hotKeysGrid.Children.Add(BuildHotKeyCell(owner, 2, "IsAlternateHotKeyChanged", "AssignAlternateHotKeyCommand", "AlternateHotKey",
                    "HasAlternateHotKeyConflict", "AlternateHotKeyConflictMessage", () => BuildAlternateHotKeyContent(owner)));
                root.Children.Add(hotKeysGrid);

                var systemSegments = new ItemsControl
                {
                    Padding = new Thickness(6, 0, 6, 0),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center
                };
                systemSegments.Bind(Visual.IsVisibleProperty, new Binding("IsSystemHotKey"));
                systemSegments.Bind(ItemsControl.ItemsSourceProperty, new Binding("SystemHotKeySegments"));
                systemSegments.ItemsPanel = new FuncTemplate<Panel>(() => BuildSegmentsPanel(owner));
                // The template ignores the item and namescope arguments. Each segment gets freshly
                // built content, which picks up the segment through its inherited data context.
                systemSegments.ItemTemplate = new FuncDataTemplate<SystemHotkeySegment>((_, _) => BuildSegmentContent(owner));
                root.Children.Add(systemSegments);

                return root;
            }

            private static Grid BuildHotKeyCell(OptionsDialog owner, int column, string changedPath, string commandName,
                string hotKeyPath, string conflictPath, string conflictMessagePath, Func<Control> buildContent)
            {
                var cell = new Grid { HorizontalAlignment = HorizontalAlignment.Center };
                // The column comes from the caller: 0 for the primary hot key and 2 for the
                // alternate one.
                Grid.SetColumn(cell, column);

                var button = new Button();
                button.Classes.Add("OptionsButtonStyle");
                button.Width = 145;
                button.Height = 42;
                button.Padding = new Thickness(3, 0, 3, 0);
                button.HorizontalAlignment = HorizontalAlignment.Center;
                button.VerticalAlignment = VerticalAlignment.Center;
                button.HorizontalContentAlignment = HorizontalAlignment.Left;
                button.Bind(OptionsSettingChange.IsChangedProperty, new Binding(changedPath));
                button.Background = Brushes.Transparent;
                // The row's data context is the row item, so the command is looked up on the
                // nearest GridView ancestor's DataContext. The empty binding on the next line
                // passes the row item itself as the parameter.
                button.Bind(Button.CommandProperty, new Binding("$parent[GridView].DataContext." + commandName));
                button.Bind(Button.CommandParameterProperty, new Binding());
                // The displayed content is whatever HotKeyDescriptionSelector produces from the
                // hot key value and the row's HotKeyFormat. The resource must implement
                // IMultiValueConverter for the cast to succeed.
                button.Bind(ContentControl.ContentProperty, new MultiBinding
                {
                    Converter = (IMultiValueConverter)owner.FindResource("HotKeyDescriptionSelector"),
                    Bindings = { new Binding(hotKeyPath), new Binding("HotKeyFormat") }
                });
                // A new content control is built each time the template is applied, through the
                // delegate supplied by BuildHotKeyRow.
                button.ContentTemplate = new FuncDataTemplate<object>((_, _) => buildContent());
                // The text colour depends on both the hot key value and whether the row is
                // selected.
                button.Bind(TemplatedControl.ForegroundProperty, new MultiBinding
                {
                    Converter = (IMultiValueConverter)owner.FindResource("HotKeyDescriptionToForegroundConverter"),
                    Bindings = { new Binding(hotKeyPath), new Binding("IsSelected") }
                });
                cell.Children.Add(button);

                var conflictPanel = new Panel
                {
                    Margin = new Thickness(0, 0, 2, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Background = Brushes.Transparent
                };
                // The marker shows only while the conflict flag is true, and its tooltip carries
                // the conflict message. The transparent background makes the whole 16×16 panel
                // hit-testable, not just the painted shape.
                conflictPanel.Bind(Visual.IsVisibleProperty, new Binding(conflictPath));
                conflictPanel.Bind(ToolTip.TipProperty, new Binding(conflictMessagePath));
                conflictPanel.Children.Add(new ShapePath
                {
                    Width = 16,
                    Height = 16,
                    Data = (Geometry)owner.FindResource("ErrorIndicator"),
                    Fill = (IBrush)owner.FindResource("ErrorColor")
                });
                // Added after the button so it draws on top of the button's right edge within the
                // same cell.
                cell.Children.Add(conflictPanel);

                return cell;
            }
        }
    }
}
