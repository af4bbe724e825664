/*
 * Builds the tagging canvas's property-group view models, connects each group's PropertySet event
 * back to the canvas's shape-configuration refresh, and disposes those groups together with the
 * canvas. It also lets the user pick an image from disk or from the clipboard, decides whether
 * that image should be compressed, and supplies default alignments for images and text. Fill,
 * outline and border-style changes run inside one history transaction together with an automatic
 * text-color adjustment on the selected shapes, so a single undo reverts both.
 */
using System.Reactive.Disposables;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Text.Json;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using ReactiveUI;
using Serilog;
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Client.Extensions;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Services;
using Pelberia.Controls.ViewModels;
using Path = System.IO.Path;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
    {
        /// <summary>
        /// Each toggle returns the new value, because an assignment expression evaluates to the
        /// value assigned.
        /// </summary>
        private bool ToggleSnapToGrid() => IsSnapToGridEnabled = !IsSnapToGridEnabled;
        private bool ToggleDisplayLinksInTagging() => IsDisplayLinksInTaggingEnabled = !IsDisplayLinksInTaggingEnabled;
        private bool ToggleDisplayLinksInEdit() => IsDisplayLinksInEditEnabled = !IsDisplayLinksInEditEnabled;

        public static readonly double ScaleTickFrequency = 0.025;

        /// <summary>
        /// Range(0, 6) yields 0 to 5, and multiplying by 0.2 gives 0, 0.2, 0.4, 0.6, 0.8 and 1.0.
        /// Reverse puts 1.0 first, and ToArray builds the sequence once so the static is not
        /// re-enumerated on each use.
        /// </summary>
        private static readonly IEnumerable<TransparencyValue> _windowTransparencyValues = Enumerable.Range(0, 6).Select(x => new TransparencyValue(x * 0.2)).Reverse().ToArray();

        /// <summary>
        /// Static, so every canvas instance shares one current value; it starts at the first entry,
        /// 1.0.
        /// </summary>
        private static TransparencyValue _windowTransparency = _windowTransparencyValues.First();

        private static readonly SKColor DefaultBackgroundColor = SKColor.Parse("#121418");

        /// <summary>
        /// The base call comes first, before the tagging-specific groups are built and before the
        /// style groups are collected into _stylePropertyGroups at the end.
        /// </summary>
        protected override void InitSpecificPropertyGroups(
            IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable
        )
        {
            base.InitSpecificPropertyGroups(selectedShapesObservable, newShapeTypeObservable);

            // EndStoryboardForShape is passed as a callback, so the action group can end a shape's
            // storyboard without holding the canvas.
            ActionConfiguration = new ShapeActionPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HotkeyValidator, HistoryActionsRecorder, _schedulerProvider, EndStoryboardForShape);
            ActionConfiguration.PropertySet += (_, _) => OnShapeConfigurationChanged();
            // A change to the sustained flag reapplies the force-disabled state and then redraws
            // the canvas. The subscription is tied to _disposables, so it ends when the canvas is
            // disposed.
            ActionConfiguration.IsSustained.NewValueSetObservable.Subscribe(_ =>
            {
                ReapplyForceDisabledState();
                CanvasVisualControl?.InvalidateVisual();
            }).DisposeWith(_disposables);

            VideoConfiguration = new VideoPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HotkeyValidator, HistoryActionsRecorder, _schedulerProvider);
            VideoConfiguration.PropertySet += (_, _) => OnShapeConfigurationChanged();

            TagsConfiguration = new TagPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider);
            // Unlike most groups, tag changes also call ForceRefreshAllProperties after the
            // configuration refresh.
            TagsConfiguration.PropertySet += (_, _) =>
            {
                OnShapeConfigurationChanged();
                ForceRefreshAllProperties();
            };

            ImageConfiguration = new ImagePropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider);
            ImageConfiguration.PropertySet += (_, _) => OnShapeConfigurationChanged();

            ShapeProperties = new ShapePropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider);
            ShapeProperties.PropertySet += (_, _) => OnShapeConfigurationChanged();

            // This group also receives the shape collection, the shape factory and
            // UpdateShapeConfiguration. Like the tags group, its changes also force a refresh of
            // all properties.
            ShapeTypeProperties = new ShapeTypePropertyGroupViewModel(selectedShapesObservable, newShapeTypeObservable, Shapes, HistoryActionsRecorder, ShapeFactory, _schedulerProvider, UpdateShapeConfiguration);
            ShapeTypeProperties.PropertySet += (_, _) =>
            {
                OnShapeConfigurationChanged();
                ForceRefreshAllProperties();
            };

            TextProperties = new TaggingTextPropertiesViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider);
            TextProperties.PropertySet += (_, _) => OnShapeConfigurationChanged();

            LinkableConfiguration = new LinkableShapePropertyGroupViewModel(selectedShapesObservable, newShapeTypeObservable, Shapes, _shapesNotifier, HistoryActionsRecorder, ShapeFactory, _schedulerProvider);
            LinkableConfiguration.PropertySet += (_, _) => OnShapeConfigurationChanged();

            LinkConfiguration = new LinkPropertyGroupViewModel(selectedShapesObservable, newShapeTypeObservable, HistoryActionsRecorder, _schedulerProvider);
            LinkConfiguration.PropertySet += (_, _) => OnShapeConfigurationChanged();

            // Only these five groups are collected as style groups; the action, video, tags,
            // image, shape, shape-type and link groups are not.
            _stylePropertyGroups.Add(BorderThicknessProperties);
            _stylePropertyGroups.Add(BorderColorProperties);
            _stylePropertyGroups.Add(FillProperties);
            _stylePropertyGroups.Add(TextColorProperties);
            _stylePropertyGroups.Add(TextProperties);
        }

        /// <summary>
        /// The base dispose runs first. When disposing is false, nothing further is released. The
        /// groups below are disposed without null checks, so InitSpecificPropertyGroups must have
        /// run first; only TaggingHierarchy is checked for null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            ActionConfiguration.Dispose();
            VideoConfiguration.Dispose();
            TagsConfiguration.Dispose();
            ImageConfiguration.Dispose();
            ShapeProperties.Dispose();
            ShapeTypeProperties.Dispose();
            TextProperties.Dispose();
            LinkableConfiguration.Dispose();
            LinkConfiguration.Dispose();
            TaggingHierarchy?.Dispose();
        }

        protected void RequestFocus()
        {
            FocusRequested?.Invoke();
        }

        /// <summary>
        /// The command parameter is ignored; the hotkey is always reset to None.
        /// </summary>
        private void DoClearHotkey(object parameter)
        {
            ActionConfiguration.Hotkey.Value = HotKey.None;
        }

        public void DoSetVerticalAlignmentCommand(VerticalAlignment? verticalAlignment)
        {
            // A null alignment falls back to Center; the horizontal setter below does the same.
            TextProperties.VerticalAlignment.Value = verticalAlignment ?? VerticalAlignment.Center;
        }

        public void DoSetHorizontalAlignmentCommand(SKTextAlign? horizontalAlign)
        {
            TextProperties.HorizontalAlignment.Value = horizontalAlign ?? SKTextAlign.Center;
        }

        /// <summary>
        /// The dialog opens in the folder of the current image only when that folder name is not
        /// blank and the folder exists. For example, "C:\img\a.png" gives "C:\img". Otherwise null
        /// is passed. The dialog is awaited before the try, so only the checks and assignments
        /// below are covered by the warning log and the focus request.
        /// </summary>
        private async Task DoSetImagePath()
        {
            var currentImagePath = Path.GetDirectoryName(ImageConfiguration.ImagePath.Value);
            var initialDirectoryPath = !string.IsNullOrWhiteSpace(currentImagePath) && _fileSystemHelper.DirectoryExists(currentImagePath) ? currentImagePath : null;
            var filePath = await PlatformDialogService.BrowseFile(initialDirectoryPath);

            try
            {
                // A cancelled dialog (blank result) or a path that no longer exists leaves the
                // image unchanged, though focus is still requested.
                if (string.IsNullOrWhiteSpace(filePath) || !_fileSystemHelper.FileExists(filePath))
                {
                    return;
                }

                // The compression flag is set before the path, so it is already in place when the
                // path value changes.
                ImageConfiguration.CompressImage = ShouldCompress(filePath);

                ImageConfiguration.ImagePath.Value = filePath;
            }
            catch (Exception e)
            {
                Log.Warning(e, "Unable to set image");
            }
            finally
            {
                RequestFocus();
            }
        }

        private async Task DoSetImageFromClipboard()
        {
            try
            {
                // A missing clipboard provider, a missing file helper, or a clipboard without an
                // image ends the command quietly, with focus still requested in finally.
                if (_clipboardProvider == null
                    || _fileSystemHelper == null
                    || await _clipboardProvider.HasClipboardImage() is false)
                {
                    return;
                }

                var imageBytes = await _clipboardProvider.GetClipboardImage();

                if (imageBytes == null || imageBytes.Length == 0)
                {
                    return;
                }

                // Clipboard bytes are written to a file in an ImageCache folder under the temp
                // path, so the image group always works with a file path. A random name with a
                // ".png" extension is used, so each paste creates a new file.
                var cacheDir = Path.Combine(Path.GetTempPath(), "ImageCache");
                _fileSystemHelper.DirectoryEnsureExists(cacheDir);

                var tempFile = Path.Combine(cacheDir, Path.GetRandomFileName() + ".png");
                await _fileSystemHelper.WriteAllBytesAsync(tempFile, imageBytes);

                ImageConfiguration.CompressImage = ShouldCompress(tempFile);
                ImageConfiguration.ImagePath.Value = tempFile;
            }
            catch (Exception e)
            {
                Log.Warning(e, "Unable to set image");
            }
            finally
            {
                RequestFocus();
            }
        }

        /// <summary>
        /// The threshold is 200 * 1024 = 204800 bytes and the comparison is strict, so a file of
        /// exactly 204800 bytes is not compressed. The file must exist, because FileInfo.Length
        /// throws otherwise; both callers invoke this inside their try.
        /// </summary>
        protected static bool ShouldCompress(string imagePath) => new FileInfo(imagePath).Length > 200 * 1024;

        private void SetImageAlignmentToDefault()
        {
            ImageConfiguration.VerticalAlignment.Value = VerticalAlignment.Center;
            ImageConfiguration.Alignment.Value = Alignment.Start;
        }

        /// <summary>
        /// Setting the path to null clears the image. The alignment is reset to Center vertically
        /// and Start horizontally only on request.
        /// </summary>
        private void ClearImage(bool resetAlignmentAfterClear = false)
        {
            ImageConfiguration.ImagePath.Value = null;
            if (resetAlignmentAfterClear)
            {
                SetImageAlignmentToDefault();
            }
        }

        private void DoSetImageAlignmentCommand(Alignment? alignment)
        {
            // A null alignment falls back to Start; the vertical setter below falls back to
            // Center.
            ImageConfiguration.Alignment.Value = alignment ?? Alignment.Start;
        }

        private void DoSetImageVerticalAlignmentCommand(VerticalAlignment? alignment)
        {
            ImageConfiguration.VerticalAlignment.Value = alignment ?? VerticalAlignment.Center;
        }

        /// <summary>
        /// The fill change and the adapted text colors share one history transaction, so undo
        /// reverts them together. OnShapeConfigurationChanged runs after the transaction is
        /// disposed.
        /// </summary>
        public override void SetFillColor(SKColor fillColor)
        {
            using (HistoryActionsRecorder.BeginTransaction())
            {
                base.SetFillColor(fillColor);
                AdaptTextColor(shape => shape.GetTextColorAdaptedToFill(BackgroundColor, SKColors.Black, SKColors.White));
            }

            OnShapeConfigurationChanged();
        }

        protected override void SetOutlineColor(SKColor color)
        {
            using (HistoryActionsRecorder.BeginTransaction())
            {
                base.SetOutlineColor(color);
                // Outline color changes and border-style changes both adapt the text color against
                // the outline, not the fill.
                AdaptTextColor(shape => shape.GetTextColorAdaptedToOutline(BackgroundColor, SKColors.Black, SKColors.White));
            }

            OnShapeConfigurationChanged();
        }

        protected override void SetBorderStyle(PresetStyleViewModel presetStyleViewModel)
        {
            using (HistoryActionsRecorder.BeginTransaction())
            {
                base.SetBorderStyle(presetStyleViewModel);
                AdaptTextColor(shape => shape.GetTextColorAdaptedToOutline(BackgroundColor, SKColors.Black, SKColors.White));
            }

            OnShapeConfigurationChanged();
        }

        /// <summary>
        /// Only selected shapes that support adaptive text color are considered, and shapes whose
        /// selector returns null are dropped. For example, with three selected shapes, two of them
        /// adaptive and one of those returning null, a single (shape, color) pair is passed to
        /// SetValuesPerShape.
        /// </summary>
        private void AdaptTextColor(Func<IShapeWithAdaptiveTextColor, SKColor?> adaptedTextColorSelector)
        {
            var updatedShapeIdsWithTextColor = this.SelectedShapes.OfType<IShapeWithAdaptiveTextColor>()
                .Select(shape => (shape: (IShape)shape, textColor: adaptedTextColorSelector(shape))).Where(textColor => textColor.textColor.HasValue)
                .ToList();

            this.TextColorProperties.TextColor.SetValuesPerShape(updatedShapeIdsWithTextColor);
        }
    }
}
