using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    /// <summary>
    /// Property group for the dash type of shapes with a dashed outline.
    /// </summary>
    public class DashTypePropertiesViewModel : PropertyGroupViewModel<IDashedOutlineConfiguration>
    {
        /// <summary>
        /// Nullable, presumably so a mixed selection can show no single value.
        /// </summary>
        public ConfigPropertyViewModel<StrokeTypes?> DashType { get; }
    }
}
