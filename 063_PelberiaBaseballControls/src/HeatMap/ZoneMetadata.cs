/*
 * Lets a control carry zone metadata and expands a text cell range into a list of (row, column)
 * pairs. A ZoneMetadata instance is attached to a control through the Data attached property.
 * Bounds is a direct property that raises change notifications. FromCellsData parses FromCells on
 * its first read and keeps the result.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Controls.HeatMap
{
    public class ZoneMetadata : AvaloniaObject
    {
        /// <summary>
        /// Attached property that can be set on any Control to point it at its ZoneMetadata.
        /// </summary>
        public static readonly AttachedProperty<ZoneMetadata> DataProperty =
            AvaloniaProperty.RegisterAttached<ZoneMetadata, Control, ZoneMetadata>(
                "Data");
        public static void SetData(AvaloniaObject element, ZoneMetadata value)
        {
            element.SetValue(DataProperty, value);
        }
        public static ZoneMetadata GetData(AvaloniaObject element)
        {
            return element.GetValue(DataProperty);
        }

        public static readonly DirectProperty<ZoneMetadata, Rect> BoundsProperty =
            AvaloniaProperty.RegisterDirect<ZoneMetadata, Rect>(
                nameof(Bounds),
                c => c.Bounds,
                (c, v) => c.Bounds = v,
            defaultBindingMode: BindingMode.OneWay);
        private Rect _bounds;
        public Rect Bounds
        {
            get { return _bounds; }
            set
            {
                // SetAndRaise stores the value and raises a change notification only when the new
                // value differs from the old.
                SetAndRaise(BoundsProperty, ref _bounds, value);
            }
        }
        public Thickness InitialBounds { get; set; }

        public string FromCells { get; set; } = null;

        private Tuple<int, int>[] _fromcellsData = null;

        public Tuple<int, int>[] FromCellsData
        {
            get
            {
                // Parsing happens only on the first read, so a later change to FromCells does not
                // update the cached array.
                if (_fromcellsData == null)
                {
                    if (string.IsNullOrEmpty(FromCells))
                    {
                        _fromcellsData = new Tuple<int, int>[0];
                    }
                    else
                    {
                        // Parts are separated by '-', and each part is "row,col", as in "1,2" or
                        // "1,2-2,3".
                        var fromCellsParts = FromCells.Split('-');
                        var fromCellsList = fromCellsParts.Select(v =>
                            {
                                // int.Parse throws on any non-numeric text, and a part with fewer
                                // than two numbers fails at the indexing.
                                var i = v.Split(',').Select(i => int.Parse(i)).ToArray();
                                return new Tuple<int, int>(i[0], i[1]);
                            })
                            .ToArray()
                            ;
                        // A single pair yields just that one cell.
                        if(fromCellsList.Length == 1)
                        {
                            _fromcellsData = fromCellsList;
                        }
                        else
                        {
                            // Only the first two pairs are used, as inclusive corners. For
                            // example, "1,2-2,3" gives (1,2), (1,3), (2,2) and (2,3). A first
                            // value larger than the second leaves the array empty.
                            var min_row = fromCellsList[0].Item1;
                            var max_row = fromCellsList[1].Item1;
                            var min_col = fromCellsList[0].Item2;
                            var max_col = fromCellsList[1].Item2;

                            List<Tuple<int, int>> fromCellsAllList = new List<Tuple<int, int>>();
                            for(int i = min_row; i <= max_row; i++)
                            {
                                for(int j = min_col; j <= max_col; j++)
                                {
                                    fromCellsAllList.Add(new Tuple<int, int>(i, j));
                                }
                            }
                            _fromcellsData = fromCellsAllList.ToArray();
                        }
                    }
                }
                return _fromcellsData;
            }
        }
    }
}
