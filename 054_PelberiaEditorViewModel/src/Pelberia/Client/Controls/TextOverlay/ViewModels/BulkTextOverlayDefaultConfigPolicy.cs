/*
 * Applies the saved default appearance from the current options to a shape's configuration, and
 * does so only for banner shapes.
 */
namespace Pelberia.Client.Controls.TextOverlay.ViewModels
{
    using Avalonia;
    using Pelberia.Client.Controls.Skia.ViewModels;
    using Pelberia.Client.Skia.Primitives;
    using Pelberia.Client.Skia.Shapes.Interfaces;
    using Pelberia.Editor.Services.Interfaces;

    public class BulkTextOverlayDefaultConfigPolicy : ITextOverlayDefaultConfigPolicy
    {
        private readonly IOptionsProvider _optionsProvider;

        public BulkTextOverlayDefaultConfigPolicy(IOptionsProvider optionsProvider)
        {
            _optionsProvider = optionsProvider;
        }

        /// <summary>
        /// Other shape types return untouched. The options value is cast directly, so a different
        /// type throws, while null skips the restore.
        /// </summary>
        public void ApplyStyle(ShapeType type, IShapeConfiguration config)
        {
            if (type != ShapeType.Btd_banner)
            {
                return;
            }

            ((ShapeAppearanceData)_optionsProvider.Current.TextOverlayOptions.DefaultBtoShapeAppearanceData)?.RestoreAppearance(new ShapeConfigHolder(config));
        }

        /// <summary>
        /// Adapts a bare IShapeConfiguration to the IWithShapeConfiguration wrapper that
        /// RestoreAppearance takes, exposing the same configuration object.
        /// </summary>
        private sealed class ShapeConfigHolder : IWithShapeConfiguration
        {
            public ShapeConfigHolder(IShapeConfiguration configuration)
            {
                this.Configuration = configuration;
            }

            public IShapeConfiguration Configuration { get; }
        }
    }
}
