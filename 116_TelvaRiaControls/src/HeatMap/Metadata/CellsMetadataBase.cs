/*
 * Turns a shape into a mask bitmap and uses it to sort the cells of a heat-map position grid.
 * CreateBitmapForShape renders a white-filled, black-outlined copy of a Path, Ellipse or Rectangle
 * at the layer's pixel size and returns its pixels as ints. ProcessElement scans a given bitmap
 * under each grid cell and counts outer, fill and border pixels. Based on Type, it hands the cell
 * and a pixel count to ProcessCellInRegion or ProcessCellNotInRegion. Subclasses decide what an
 * in-region cell receives. CellInRegionInfo carries the cell and its count, and RawBitmapData
 * holds the pixel size and data.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Avalonia;
using Pelberia.Controls.HeatMap.Contracts;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Controls;
using Avalonia.Rendering;
using Avalonia.Platform;
using SkiaSharp;
using System.Linq;
using Path = Avalonia.Controls.Shapes.Path;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public abstract class CellsMetadataBase : AvaloniaObject
    {
        private static Dictionary<string, RawBitmapData
        > _cachedImages = new Dictionary<string, RawBitmapData
        >();
        /// <summary>
        /// Argument passed to the per-cell hooks: the grid cell and the number of pixels that
        /// decided its classification. For a cell outside the region, this is the total of the
        /// other pixel kinds. Both values are fixed at construction.
        /// </summary>
        public class CellInRegionInfo
        {
            public CellInRegionInfo(HeatMapPossitionGridCell cell, int matchCount)
            {
                Cell = cell;
                MatchCount = matchCount;
            }

            public HeatMapPossitionGridCell Cell { get; private set; }
            public int MatchCount { get; private set; }
        }

        public abstract void ProcessCellInRegion(CellInRegionInfo cell);
        /// <summary>
        /// Selects which pixel kinds make a cell count as in the region; the switch in
        /// ProcessBitmapv2 applies it.
        /// </summary>
        public CellsMetadataRegionType Type { get; set; }

        /// <summary>
        /// Receives each cell that fails the region test, so a rule can react to cells outside the
        /// shape by overriding it.
        /// </summary>
        public virtual void ProcessCellNotInRegion(CellInRegionInfo cell)
        {
            // Base does nothing
        }

        /// <summary>
        /// Returns null for a null shape and throws NotImplementedException for any shape other
        /// than Path, Ellipse or Rectangle.
        /// </summary>
        internal static RawBitmapData
 CreateBitmapForShape(IHeatMapLayer layer, Shape shape)
        {
            if (shape == null)
                return null;

            if (shape is Path)
            {
                var key = string.Format("w={0};h={1};m={2};{3}", layer.Host.Size.Width, layer.Host.Size.Height, shape.Margin, (shape as Path).Data.ToString());
            }

            Transform tr = null;
            // A scale is applied only when the host size differs from the layer size plus its
            // margins. Example: host width 220, margins 10 and 10, layer width 100 gives ScaleX =
            // (220 - 20) / 100 = 2.0, rounded to two decimals.
            if (layer.Host.Size.Width != layer.Width + layer.Margin.Left + layer.Margin.Right || layer.Host.Size.Height != layer.Height + layer.Margin.Top + layer.Margin.Bottom)
            {
                tr = new ScaleTransform
                {
                    ScaleX = Math.Round((layer.Host.Size.Width - (layer.Margin.Left + layer.Margin.Right)) / layer.Width, 2),
                    ScaleY = Math.Round((layer.Host.Size.Height - (layer.Margin.Top + layer.Margin.Bottom)) / layer.Height, 2),
                };
            }

            // Fractional layer sizes are truncated, so a layer 100.7 wide yields a bitmap 100
            // pixels wide.
            var size = new PixelSize((int)layer.Width, (int)layer.Height);
            var dpi = new Vector(96, 96);

            // The shape is copied, not rendered itself, so the source keeps its own fill, stroke,
            // transform and parent while the copy is placed in a new grid.
            Shape copy = null;
            if (shape is Path)
            {
                var shapeP = shape as Path;
                copy = new Path
                {
                    RenderTransform = tr,
                    Margin = shapeP.Margin,
                };
                // The binding has a source and no path, so the copy's Data is the same geometry
                // object as the source's and traces the same outline.
                copy.Bind(Path.DataProperty, new Avalonia.Data.Binding { Source = shapeP.Data });
            }
            else if (shape is Avalonia.Controls.Shapes.Ellipse)
            {
                var shapeP = shape as Avalonia.Controls.Shapes.Ellipse;
                copy = new Avalonia.Controls.Shapes.Ellipse
                {
                    Width = shapeP.Width,
                    Height = shapeP.Height,
                    Margin = shapeP.Margin,
                    RenderTransform = tr,
                };
            }
            else if (shape is Avalonia.Controls.Shapes.Rectangle)
            {
                var shapeP = shape as Avalonia.Controls.Shapes.Rectangle;
                copy = new Avalonia.Controls.Shapes.Rectangle
                {
                    Width = shapeP.Width,
                    Height = shapeP.Height,
                    Margin = shapeP.Margin,
                    RenderTransform = tr,
                };
            }
            else
            {
                throw new NotImplementedException("Not Supported shape!");
            }

            // These fixed colours let the scan tell pixel kinds apart: fill comes out white,
            // untouched pixels stay zero, and the black outline and blended edge pixels are
            // neither.
            copy.Fill = new SolidColorBrush(Colors.White);
            copy.Stroke = new SolidColorBrush(Colors.Black);
            copy.StrokeThickness = 1;

            // The grid gives the copy a layout parent of the layer's size; it is laid out so the
            // copy has bounds to render in.
            var g = new Grid
            {
                Width = layer.Width,
                Height = layer.Height,
            };
            g.Children.Add(copy);
            g.Measure(new Size(layer.Width, layer.Height));
            g.Arrange(new Rect(0, 0, layer.Width, layer.Height));
            // At 96 dpi one layout unit is one pixel, so cell rectangles can index the bitmap
            // directly.
            var rtb = new RenderTargetBitmap(size, dpi);
            rtb.Render(copy);
            RawBitmapData
 ret;

            using (var stream = new MemoryStream())
            {
                // The render target is encoded to a stream and decoded with SkiaSharp to reach its
                // pixels. Each SKColor is cast through uint to int, which keeps its ARGB bits.
                rtb.Save(stream);
                using (var bmp = SKBitmap.Decode(stream.GetBuffer()))
                {
                    ret = new RawBitmapData
(size, bmp.Pixels.Select(v => (int)(uint)v).ToArray());
                }
            }

            return ret;
        }

        internal static void DisposeBitmap(RawBitmapData
 bitmap)
        {
        }

        static void ProcessBitmap(RawBitmapData
 bm, Thickness bmMargin, HeatMapPossitionGrid grid, CellsMetadataRegionType type, Action<CellInRegionInfo
> cellInRegionCallback, Action<CellInRegionInfo
> cellNotInRegionCallback)
        {
            // Element processing goes through the counting scan below, not
            // ProcessBitmapBaseVersion.
            ProcessBitmapv2(bm, bmMargin, grid, type, cellInRegionCallback, cellNotInRegionCallback);
        }

        private static byte[] PtrToByteArrayFacade(IntPtr
 ptr, int size)
        {
            return new byte[size];
        }

        /// <summary>
        /// For each grid cell, samples the bitmap under the cell, counts pixels by kind and calls
        /// exactly one of the two callbacks.
        /// </summary>
        static void ProcessBitmapv2(RawBitmapData
 bm, Thickness bmMargin, HeatMapPossitionGrid grid, CellsMetadataRegionType type, Action<CellInRegionInfo
> cellInRegionCallback, Action<CellInRegionInfo
> cellNotInRegionCallback)
        {
            var data = bm.Data;
            // Pixel kinds: a value of exactly zero is outer, and a value whose low 24 bits are all
            // set is fill, whatever its alpha. Anything else is border. The border label lies
            // outside the 24-bit range, so it cannot equal the fill key.
            const int dataMask = 0xffffff;
            const int outerData = 0x000000, fillDataBase = 0xffffff, borderDataBase = 0x1000000;

            const int fillData = fillDataBase & dataMask, borderData = borderDataBase;

            var lookFor = new HashSet<int
>() { fillData, borderData, outerData };
            var counter = new Dictionary<int, int
>() {
                { fillData,0},
                { borderData,0},
                { outerData,0}
            };
            var unique = new HashSet<int
>();
            foreach (var cell in grid.AllCells)
            {
                var ossize = 2;
                // The cell rectangle is shifted by the bitmap margin into bitmap coordinates and
                // shrunk by 2 on every side. Example: cell (10,20,8,8) with left margin 5 and top
                // margin 0 gives bounds (7,22,4,4). The loops then visit x 7..11 and y 22..26
                // inclusive, 25 pixels in all.
                var bounds = new Rect(cell.Rect.X + ossize - bmMargin.Left, cell.Rect.Y + ossize - bmMargin.Top, cell.Rect.Width - ossize * 2, cell.Rect.Height - ossize * 2);
                // The counters are shared across cells, so they must be reset before each cell.
                counter[fillData] = 0;
                counter[borderData] = 0;
                counter[outerData] = 0;
                var hasBreak = false;
                for (int
 w = (int)bounds.X; w <= (int)bounds.Right; w++)
                {
                    for (int
 h = (int)bounds.Y; h <= (int)bounds.Bottom; h++)
                    {
                        // The index is row-major, with the bitmap width as the stride. Indices
                        // outside the array are skipped, so a cell lying beyond the bitmap gets
                        // zero counts and falls into the not-in-region branch.
                        int
 p = w + h * bm.PixelSize.Width;
                        if (p > 0 && p < data.Length)
                        {
                            var val = data[p];
                            if (!unique.Contains(val))
                                unique.Add(val);
                            int
 v = val;
                            if (val != outerData)
                            {
                                if ((val & dataMask) == (fillDataBase & dataMask))
                                {
                                    v = fillDataBase & dataMask;
                                }
                                else
                                {
                                    v = borderData;
                                }
                            }
                            if (lookFor.Contains(v))
                                counter[v]++;
                        }
                    }
                    if (hasBreak)
                        break;
                }
                // More than one pixel of the wanted kind is required, so a cell with a single such
                // pixel is treated as outside.
                var minCount = 1;
                switch (type)
                {
                    // Example: 3 border, 12 fill and 10 outer pixels puts the cell in the region
                    // with MatchCount 3. With only 1 border pixel, the cell goes to the
                    // not-in-region hook with 22.
                    case CellsMetadataRegionType.Border:
                        if (counter[borderData] > minCount)
                            cellInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[borderData]));
                        else
                            cellNotInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[outerData] + counter[fillData]));
                        break;
                    case CellsMetadataRegionType.Inner:
                        if (counter[fillData] > minCount)
                            cellInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[fillData]));
                        else
                            cellNotInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[outerData] + counter[borderData]));
                        break;
                    case CellsMetadataRegionType.Outer:
                        if (counter[outerData] > minCount)
                            cellInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[outerData]));
                        else
                            cellNotInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[fillData] + counter[borderData]));
                        break;
                    // The combined types accept a cell if either kind alone exceeds one, and
                    // report the sum of both counts.
                    case CellsMetadataRegionType.InnerAndBorder:
                        if (counter[fillData] > minCount || counter[borderData] > minCount)
                            cellInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[fillData] + counter[borderData]));
                        else
                            cellNotInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[outerData]));
                        break;
                    case CellsMetadataRegionType.OuterAndBorder:
                        if (counter[outerData] > minCount || counter[borderData] > minCount)
                            cellInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[outerData] + counter[borderData]));
                        else
                            cellNotInRegionCallback.Invoke(new CellInRegionInfo(cell, counter[fillData]));
                        break;
                }

            }
        }

        /// <summary>
        /// Presence-based variant: it only records which pixel kinds occur in the cell and stops a
        /// cell's scan once all three are found. It passes bare cells with no count. Unlike the
        /// counting scan, Inner and Outer here reject any cell that contains border pixels.
        /// </summary>
        static void ProcessBitmapBaseVersion(WriteableBitmap bm, HeatMapPossitionGrid grid, CellsMetadataRegionType type, Action<HeatMapPossitionGridCell
> cellInRegionCallback, Action<HeatMapPossitionGridCell
> cellNotInRegionCallback)
        {
            var lb = bm.Lock();
            var data = PtrToByteArrayFacade(lb.Address, lb.RowBytes);
            const int dataMask = 0xffffff;
            const int outerData = 0x000000, fillDataBase = 0xffffff, borderDataBase = 0x1000000;

            const int fillData = fillDataBase & dataMask, borderData = borderDataBase;

            var lookFor = new HashSet<int
>() { fillData, borderData, outerData };
            var founded = new HashSet<int
>();
            var unique = new HashSet<int
>();
            foreach (var cell in grid.AllCells)
            {
                // The inset here is 1 per side, and no bitmap margin is applied.
                var bounds = new Rect(cell.Rect.X + 1, cell.Rect.Y + 1, cell.Rect.Width - 2, cell.Rect.Height - 2);
                founded.Clear();
                var hasBreak = false;
                for (int
 w = (int)bounds.X; w <= (int)bounds.Right; w++)
                {
                    for (int
 h = (int)bounds.Y; h <= (int)bounds.Bottom; h++)
                    {
                        int
 p = w + h * bm.PixelSize.Width;
                        if (p > 0 && p < data.Length)
                        {
                            var val = data[p];
                            if (!unique.Contains(val))
                                unique.Add(val);
                            int
 v = val;
                            if (val != outerData)
                            {
                                if ((val & dataMask) == (fillDataBase & dataMask))
                                {
                                    v = fillDataBase & dataMask;
                                }
                                else
                                {
                                    v = borderData;
                                }
                            }

                            if (lookFor.Contains(v) && !founded.Contains(v))
                            {
                                founded.Add(v);
                                if (founded.Count == lookFor.Count)
                                {
                                    hasBreak = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (hasBreak)
                        break;
                }

                switch (type)
                {
                    case CellsMetadataRegionType.Border:
                        if (founded.Contains(borderData))
                            cellInRegionCallback.Invoke(cell);
                        else
                            cellNotInRegionCallback.Invoke(cell);
                        break;
                    case CellsMetadataRegionType.Inner:
                        if (founded.Contains(fillData) && !founded.Contains(borderData))
                            cellInRegionCallback.Invoke(cell);
                        else
                            cellNotInRegionCallback.Invoke(cell);
                        break;
                    case CellsMetadataRegionType.Outer:
                        if (founded.Contains(outerData) && !founded.Contains(borderData))
                            cellInRegionCallback.Invoke(cell);
                        else
                            cellNotInRegionCallback.Invoke(cell);
                        break;
                    case CellsMetadataRegionType.InnerAndBorder:
                        if (founded.Contains(fillData) || founded.Contains(borderData))
                            cellInRegionCallback.Invoke(cell);
                        else
                            cellNotInRegionCallback.Invoke(cell);
                        break;
                    case CellsMetadataRegionType.OuterAndBorder:
                        if (founded.Contains(outerData) || founded.Contains(borderData))
                            cellInRegionCallback.Invoke(cell);
                        else
                            cellNotInRegionCallback.Invoke(cell);
                        break;
                }
            }
        }

        /// <summary>
        /// Only Shape elements are processed; for other controls no cell is touched. The scan uses
        /// the layer's margin and position grid and routes every cell to one of the two virtual
        /// hooks.
        /// </summary>
        public virtual void ProcessElement(IHeatMapLayer layer, RawBitmapData
 bm, Control fe)
        {
            if (!(fe is Shape))
                return;

            ProcessBitmap(bm, layer.Margin, layer.PossitionGrid, Type, c => ProcessCellInRegion(c), c => ProcessCellNotInRegion(c));
        }
    }

    /// <summary>
    /// Pixels stored as one int each in row-major order, with PixelSize giving the row stride.
    /// </summary>
    public class RawBitmapData
    {
        public RawBitmapData(PixelSize size, int[] data)
        {
            PixelSize = size;
            Data = data;
        }
        public PixelSize PixelSize { get; }
        public int[] Data { get; }
    }
}
