/*
 * Edits the sticker type of selected shapes. Setting a type also copies that sticker's SVG path
 * from StickersRepository into the configuration and records its color in LastStickerColor.
 * Changes made through SelectStickerTypeCommand go through the StickerType property view model, so
 * they take the same write path as edits to the property itself.
 */
using System.Collections.Generic;
using System.Reactive;

using ReactiveUI;

using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;

using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.PropertyViewModels
{
    /// <summary>
    /// Holds an SVG path, a color and a tooltip, the same fields that SetStickerType reads from
    /// StickersRepository.StickerPaths entries.
    /// </summary>
    public record StickerData(string SvgPath, SKColor Color, string ToolTip);

    public class StickerPropertiesViewModel : PropertyGroupViewModel<IStickerConfiguration>
    {
        protected override IEnumerable<ShapeType> ValidNewShapeTypes => new[] { ShapeType.Sticker };

        /// <summary>
        /// Unlike the other groups this is not nullable: a shape without a sticker configuration
        /// reads as the enum's default value, not null.
        /// </summary>
        public ConfigPropertyViewModel<StickerTypes> StickerType { get; }

        public StickerPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            StickerType = CreatePropertyViewModel(CanEditMultipleShapesProperties,
                shape => shape.Configuration is IStickerConfiguration c ? c.StickerType : default,
                SetStickerType, shouldRefresh: true, propertyName: nameof(StickerType));
            // The command sets StickerType.Value rather than writing to the configurations, so the
            // change passes through the property view model's setter.
            SelectStickerTypeCommand = ReactiveCommand.Create<StickerTypes>(SetStickerTypeSafe);
        }

        public override bool CanEditDefaultShape => false;

        public ReactiveCommand<StickerTypes, Unit> SelectStickerTypeCommand { get; set; }

        /// <summary>
        /// Only SetStickerType writes this, so it holds the color of the sticker type most recently
        /// applied to a shape.
        /// </summary>
        public SKColor LastStickerColor { get; private set; }

        /// <summary>
        /// The configuration is cast without a check, so this relies on being called only for
        /// shapes whose configuration is an IStickerConfiguration. The type is written first, then
        /// its SVG path is looked up from the repository by the same key.
        /// </summary>
        private void SetStickerType(IShape shape, StickerTypes elementType)
        {
            ((IStickerConfiguration)shape.Configuration).StickerType = elementType;
            ((IStickerConfiguration)shape.Configuration).SvgPath = StickersRepository.StickerPaths[elementType].SvgPath;
            // When several shapes are set, each write overwrites this with the same color.
            LastStickerColor = StickersRepository.StickerPaths[elementType].Color;
        }

        private void SetStickerTypeSafe(StickerTypes i)
        {
            StickerType.Value = i;
        }
    }
}
