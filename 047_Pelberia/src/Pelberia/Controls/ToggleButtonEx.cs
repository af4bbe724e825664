/*
 * Defines a toggle button whose shared default theme builds its template in code: a border around
 * a dock panel that holds an optional arrow to the left of the content. The constructor assigns
 * the theme. The theme's template setter calls BuildTemplate for each button, and its nested style
 * rotates the arrow while the button is checked. ShowCheckMark drives the arrow's visibility
 * through a binding made inside the template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;

namespace Pelberia.Controls {
    /// <summary>
    /// A toggle button that can show an expander arrow ("check mark") before its content. The
    /// arrow is the template's Border named "arrow": it points right, and turns down when checked.
    /// Styles may replace the template; the arrow styles select "/template/ Border#arrow".
    /// </summary>
    public class ToggleButtonEx : ToggleButton {
        /// <summary>
        /// Bound to the arrow's IsVisible inside the template; a bool defaults to false, so the
        /// arrow stays hidden unless this is set.
        /// </summary>
        public static readonly StyledProperty<bool> ShowCheckMarkProperty =
            AvaloniaProperty.Register<ToggleButtonEx, bool>(nameof(ShowCheckMark));

        /// <summary>
        /// One instance is shared by every button, but its Template setter wraps BuildTemplate in a
        /// FuncControlTemplate, so each button still gets its own visual tree.
        /// </summary>
        private static readonly ControlTheme DefaultTheme = new ControlTheme(typeof(ToggleButtonEx)) {
            Setters = {
                new Setter(BackgroundProperty, Brushes.Transparent),
                new Setter(HorizontalContentAlignmentProperty, HorizontalAlignment.Left),
                new Setter(VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(TemplateProperty, new FuncControlTemplate<ToggleButtonEx>(BuildTemplate)),
            },
            Children = {
                new Style(x => x.Nesting().Class(":checked").Template().OfType<Border>().Name("arrow")) {
                    // The rotation is about the arrow's centre by default, so the right-pointing
                    // triangle turns to point down.
                    Setters = { new Setter(RenderTransformProperty, new RotateTransform { Angle = 90d }) }
                },
            }
        };

        public ToggleButtonEx() {
            Theme = DefaultTheme;
        }

        public bool ShowCheckMark {
            get => GetValue(ShowCheckMarkProperty);
            set => SetValue(ShowCheckMarkProperty, value);
        }

        /// <summary>
        /// The arrow and the presenter are registered in the given name scope, so they can be
        /// looked up by name once the template is applied.
        /// </summary>
        internal static Control BuildTemplate(ToggleButtonEx button, INameScope scope) {
            // The triangle spans 3 to 9 across and 1 to 11 down inside the 12 by 12 box, pointing
            // right; its fill follows the button's Foreground.
            var arrow = new Border {
                Name = "arrow",
                Width = 12,
                Height = 12,
                Margin = new Thickness(0, 0, 4, 0),
                VerticalAlignment = VerticalAlignment.Center,
                [!IsVisibleProperty] = button[!ShowCheckMarkProperty],
                Child = new Avalonia.Controls.Shapes.Path {
                    Data = Geometry.Parse("M 3,1 L 9,6 L 3,11 Z"),
                    [!Shape.FillProperty] = button[!ForegroundProperty],
                },
            }.RegisterInNameScope(scope);
            // Docked left, so the content presenter added after it fills the remaining width.
            DockPanel.SetDock(arrow, Dock.Left);
            // The outer border binds its background, brush, thickness and padding to the button,
            // so setting them on the button restyles the template.
            return new Border {
                [!Border.BackgroundProperty] = button[!BackgroundProperty],
                [!Border.BorderBrushProperty] = button[!BorderBrushProperty],
                [!Border.BorderThicknessProperty] = button[!BorderThicknessProperty],
                [!Border.PaddingProperty] = button[!PaddingProperty],
                Child = new DockPanel {
                    Children = {
                        arrow,
                        new ContentPresenter {
                            Name = "PART_ContentPresenter",
                            [!ContentPresenter.ContentProperty] = button[!ContentProperty],
                            [!ContentPresenter.ContentTemplateProperty] = button[!ContentTemplateProperty],
                            [!ContentPresenter.HorizontalContentAlignmentProperty] = button[!HorizontalContentAlignmentProperty],
                            [!ContentPresenter.VerticalContentAlignmentProperty] = button[!VerticalContentAlignmentProperty],
                        }.RegisterInNameScope(scope),
                    }
                },
            };
        }
    }
}
