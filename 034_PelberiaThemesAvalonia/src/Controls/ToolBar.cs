using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// A row of tool buttons. When the row is wider than the room it gets, the items marked
/// IsPreferredDuringOverflow (separators, secondary toggles) are the first left out, from the last
/// one back; the others always stay.
/// </summary>
public class ToolBar : ItemsControl
{
    public static readonly AttachedProperty<bool> IsPreferredDuringOverflowProperty =
        AvaloniaProperty.RegisterAttached<ToolBar, Control, bool>("IsPreferredDuringOverflow");

    static ToolBar()
    {
        ItemsPanelProperty.OverrideDefaultValue<ToolBar>(new FuncTemplate<Panel?>(() => new ToolBarPanel()));
    }

    protected override Type StyleKeyOverride => typeof(ItemsControl);

    public static bool GetIsPreferredDuringOverflow(Control element) => element.GetValue(IsPreferredDuringOverflowProperty);

    public static void SetIsPreferredDuringOverflow(Control element, bool value) => element.SetValue(IsPreferredDuringOverflowProperty, value);

    /// <summary>
    /// Lays the items out left to right and leaves out overflow candidates while the row is too wide.
    /// </summary>
    private sealed class ToolBarPanel : Panel
    {
        private readonly HashSet<Control> _leftOut = new();

        public ToolBarPanel()
        {
            // Items left out are placed past the right edge, where the clip hides them.
            ClipToBounds = true;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            _leftOut.Clear();
            double width = 0, height = 0;
            foreach (var child in Children)
            {
                child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
                width += child.DesiredSize.Width;
                height = Math.Max(height, child.DesiredSize.Height);
            }

            for (var i = Children.Count - 1; i >= 0 && width > availableSize.Width; i--)
            {
                var child = Children[i];
                if (IsOverflowCandidate(child))
                {
                    _leftOut.Add(child);
                    width -= child.DesiredSize.Width;
                }
            }

            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            foreach (var child in Children)
            {
                if (_leftOut.Contains(child))
                {
                    child.Arrange(new Rect(finalSize.Width, 0, child.DesiredSize.Width, finalSize.Height));
                    continue;
                }

                child.Arrange(new Rect(x, 0, child.DesiredSize.Width, finalSize.Height));
                x += child.DesiredSize.Width;
            }

            return finalSize;
        }

        private static bool IsOverflowCandidate(Control child) =>
            GetIsPreferredDuringOverflow(child)
            || child is ContentPresenter { Child: { } content } && GetIsPreferredDuringOverflow(content);
    }
}
