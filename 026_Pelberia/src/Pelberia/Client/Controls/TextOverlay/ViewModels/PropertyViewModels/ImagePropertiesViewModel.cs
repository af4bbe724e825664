/*
 * Exposes the image path and the original file name of selected image shapes. Each is read from
 * IImageConfiguration and yields null for shapes with other configurations. Image is the only
 * valid new shape type, and CanEditDefaultShape returns false.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    public class ImagePropertiesViewModel : PropertyGroupViewModel<IImageConfiguration>
    {
        protected override IEnumerable<ShapeType> ValidNewShapeTypes => [ShapeType.Image];

        public ConfigPropertyViewModel<string?> ImagePath { get; }
        public ConfigPropertyViewModel<string?> ImageOriginalFileName { get; }

        public ImagePropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            // Only null is skipped, so a null path never reaches the configuration, while an empty
            // string is still written.
            ImagePath = CreatePropertyViewModel<string?>(CanEditMultipleShapesProperties,
                shape => (shape.Configuration as IImageConfiguration)?.ImagePath,
                (shape, path) =>
                {
                    if (path != null && shape.Configuration is IImageConfiguration c)
                        c.ImagePath = path;
                },
                shouldRefresh: true, propertyName: nameof(ImagePath));
            // The file name is set on its own; writing it here does not change ImagePath, and
            // writing the path does not change the file name.
            ImageOriginalFileName = CreatePropertyViewModel<string?>(CanEditMultipleShapesProperties,
                shape => (shape.Configuration as IImageConfiguration)?.ImageOriginalFileName,
                (shape, fileName) =>
                {
                    if (fileName != null && shape.Configuration is IImageConfiguration c)
                        c.ImageOriginalFileName = fileName;
                },
                shouldRefresh: true, propertyName: nameof(ImageOriginalFileName));
        }

        public override bool CanEditDefaultShape => false;
    }
}
