/*
 * Shows a baseball or softball field picture and can overlay its zone lines. The decorator's only
 * child is an IconHolder whose IconType is set from IsBaseball, at construction and on each
 * change. Each time the holder's content changes, the path named "zonesLines" inside the new
 * content has its visibility bound again to ShowFieldZonesLines, so the lines follow that flag
 * across icon swaps.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.LogicalTree;
using Pelberia.Controls;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Baseball.Controls.HeatMap
{
    namespace Zones
    {
        public class FieldBackground : Decorator
        {
            // Show Field Zones Lines

            public static readonly DirectProperty<FieldBackground, bool> ShowFieldZonesLinesProperty =
                AvaloniaProperty.RegisterDirect<FieldBackground, bool>(
                    nameof(ShowFieldZonesLines),
                    o => o.ShowFieldZonesLines,
                    (o, v) => o.ShowFieldZonesLines = v,
                    defaultBindingMode: Avalonia.Data.BindingMode.OneWay
                );

            private bool _showZones = false;
            public bool ShowFieldZonesLines
            {
                get => _showZones;
                // Only raises the property change; visibility follows through the binding made in
                // InvalidateShowZones, not through code here.
                set => SetAndRaise(ShowFieldZonesLinesProperty, ref _showZones, value);
            }

            // Is Baseball

            public static readonly DirectProperty<FieldBackground, bool> IsBaseballProperty =
                AvaloniaProperty.RegisterDirect<FieldBackground, bool>(
                    nameof(IsBaseball),
                    o => o.IsBaseball,
                    (o, v) => { o.IsBaseball = v; o.UpdateIcon(); },
                    defaultBindingMode: Avalonia.Data.BindingMode.OneWay
                );

            private bool _isBaseball = true;
            public bool IsBaseball
            {
                get => _isBaseball;
                // The icon is swapped only when the value actually changes, because SetAndRaise
                // returns false for an equal value.
                set { if (SetAndRaise(IsBaseballProperty, ref _isBaseball, value)) UpdateIcon(); }
            }


            private readonly IconHolder _background;

            public FieldBackground()
            {
                // Turning off clipping lets the field drawing extend past the decorator's bounds.
                _background = new IconHolder { ClipToBounds = false };
                Child = _background;

                // The observable also reports the current content when subscribed, so any content
                // already present is wired immediately; each later swap brings a new path that
                // needs its own binding.
                _background.GetObservable(ContentControl.ContentProperty).Subscribe(obj => InvalidateShowZones() );

                UpdateIcon();
            }

            void UpdateIcon()
            {
                _background.IconType = IsBaseball ? "BaseballField" : "SoftballField";
            }

            void InvalidateShowZones()
            {
                // Only the first Control among the holder's logical children is searched; before
                // content exists there is none and nothing is bound.
                var container = _background.GetLogicalChildren().OfType<Control>().FirstOrDefault();
                if (container == null) return;

                var zonesLines = container.FindVisualDescendant<Path>("zonesLines");
                zonesLines.Bind(IsVisibleProperty, this.GetObservable(ShowFieldZonesLinesProperty));
            }

        }
    }
}
