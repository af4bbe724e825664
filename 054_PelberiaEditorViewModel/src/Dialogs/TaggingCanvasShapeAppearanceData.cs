/*
 * Temporarily applies a source configuration's image alignment and vertical alignment to a shape's
 * image background, keeps the shape's previous values, and puts them back on restore.
 * SetAndCollectAppearance must run before RestoreAppearance on the same instance, because the
 * saved values live in its two nullable properties. Each override calls the base class first and
 * then handles the image background.
 */
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    /// <summary>
    /// Extension to <see cref="ShapeAppearanceData"/> that also covers the alignment and vertical alignment of the shapes' image background
    /// for captured tagging items.
    /// </summary>
    public class TaggingCanvasShapeAppearanceData : ShapeAppearanceData
    {
        /// <summary>
        /// Null until a collect step saves a value; restore skips a null value, so an unsaved
        /// property leaves the shape unchanged.
        /// </summary>
        public Alignment? ImageAlignment { get; set; }
        public VerticalAlignment? ImageVerticalAlignment { get; set; }

        public override void SetAndCollectAppearance(IShape shape, IShapeConfiguration sourceConfig)
        {
            base.SetAndCollectAppearance(shape, sourceConfig);
            SetAndCollectAppearance(shape.ImageBackgroundConfiguration(), sourceConfig);
        }

        private void SetAndCollectAppearance(IShapeImageBackgroundConfiguration shapeImageBackgroundConfiguration, IShapeConfiguration sourceConfig)
        {
            if (shapeImageBackgroundConfiguration == null)
                return;

            // If the source has no image background settings, nothing is saved, so a later restore
            // reapplies any earlier saved values.
            if (sourceConfig is not IShapeImageBackgroundConfiguration source)
                return;

            // The old value is read before the source value overwrites it; reversing the order
            // would save the source alignment instead.
            ImageAlignment = shapeImageBackgroundConfiguration.ImageAlignment;
            shapeImageBackgroundConfiguration.ImageAlignment = source.ImageAlignment;

            ImageVerticalAlignment = shapeImageBackgroundConfiguration.ImageVerticalAlignment;
            shapeImageBackgroundConfiguration.ImageVerticalAlignment = source.ImageVerticalAlignment;
        }

        public override void RestoreAppearance(IWithShapeConfiguration shape)
        {
            base.RestoreAppearance(shape);
            RestoreAppearance(shape.ImageBackgroundConfiguration());
        }

        private void RestoreAppearance(IShapeImageBackgroundConfiguration shapeImageBackgroundConfiguration)
        {
            if (shapeImageBackgroundConfiguration == null)
                return;

            if (ImageAlignment.HasValue)
                shapeImageBackgroundConfiguration.ImageAlignment = ImageAlignment.Value;

            if (ImageVerticalAlignment.HasValue)
                shapeImageBackgroundConfiguration.ImageVerticalAlignment = ImageVerticalAlignment.Value;
        }
    }
}
