/*
 * Maps heat-map values to brushes, sizes, labels and visibility flags for Avalonia bindings, and
 * lets cells forward to converters stored in their metadata. Convert switches on a string
 * parameter: percentage cases pick a threshold from FGColors and read that entry's brush from the
 * selected brush set, size cases look values up in a table of count ranges, and the Cell_* cases
 * call another converter found in a cell's metadata. Changing SelectedBrushSetKey swaps the brush
 * array that every FGColor reads through and raises change notifications so bound views refresh.
 * CreateCopyLink builds a second converter that shares the size table and common metadata with
 * this one.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace TelvaRia.Controls.HeatMap.Converters
{
    /// <summary>
    /// Besides converting, the instance is itself a bindable object: views bind to AllFGBrushes,
    /// FGColors and SizeRanges, and the Cell_* cases can return the converter itself as a fallback
    /// value.
    /// </summary>
    public class HeatMapZoneConverter : IValueConverter, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds six percentage thresholds, each paired with an index into the active brush array,
        /// then selects the default brush set. Index 3 is skipped here, so the fourth brush of each
        /// set is never chosen through a threshold.
        /// </summary>
        public HeatMapZoneConverter()
        {
            // _FGColors must be assigned before SelectedBrushSetKey is set below, because that
            // setter calls FGColors.ToArray() and would throw on a null array. The int.MaxValue
            // key catches every percentage above 56.
            _FGColors = new Dictionary<double, int>
            {
                { 31, 0 },
                { 37, 1 },
                { 43, 2 },
                { 50, 4 },
                { 56, 5 },
                { int.MaxValue, 6 },
            }.Select(v => new FGColor(v.Key, this, v.Value)).ToArray();

            // Runs the full setter rather than only the field initializers, so _allFGBrushes is
            // switched from its initial value to the array of the first key.
            SelectedBrushSetKey = _brushSetTypes.First().Key;
        }

        /// <summary>
        /// Each brush set has eight entries. Positions 0 to 6 are addressed by FGColor.ColorIndex,
        /// and position 7 is returned only for a value of exactly 101 in ConvertFGPToBrush.
        /// Positions 3 and 4 hold equal colors.
        /// </summary>
        private static readonly HeatMapZoneConverterBrushInfo[] _FGBrushesInfoType1 = new HeatMapZoneConverterBrushInfo[]
        {
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xfa, 0xba, 0x8a), Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xf8, 0x9d, 0x58), Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xef, 0x65, 0x3c), Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xef, 0x65, 0x3c), Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xd7, 0x30, 0x1f), Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xb3, 0x00, 0x00), Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0x7f, 0x00, 0x00), Colors.White),

            new HeatMapZoneConverterBrushInfo(Colors.Transparent),
        };

        /// <summary>
        /// Positions 3 and 4 are equal here as well. From position 3 on, the entries also pass a
        /// fourth color, which ZoneItemBorder later reads for the border cases.
        /// </summary>
        private static readonly HeatMapZoneConverterBrushInfo[] _FGBrushesInfoType2 = new HeatMapZoneConverterBrushInfo[]
        {
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0x0, 0x81, 0xE2), Colors.White), //0081E2
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0x51, 0xAA, 0xE9), Colors.White), // 51AAE9
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0x92, 0xBD, 0xD8), Colors.White), // 92BDD8
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xF7, 0xAD, 0xA3), Colors.White, null, Colors.White), // F7ADA3
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xF7, 0xAD, 0xA3), Colors.White, null, Colors.White), // F7ADA3
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xF3, 0x82, 0x74), Colors.White, null, Colors.White), // F38274
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xDC, 0x39, 0x2F), Colors.White, null, Colors.White), // DC392F
            
            new HeatMapZoneConverterBrushInfo(Colors.Transparent),
        };

        private static readonly HeatMapZoneConverterBrushInfo[] _FGBrushesInfoType3 = new HeatMapZoneConverterBrushInfo[]
{
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xF1, 0xF1, 0xF1),Colors.Black, Color.FromArgb(0xFF, 0x9D, 0x9D, 0x9D)),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xE4, 0xE4, 0xE4),Colors.Black, Color.FromArgb(0xFF, 0x9D, 0x9D, 0x9D)),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xCF, 0xCF, 0xCF),Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xC8, 0xC8, 0xC8),Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0x9F, 0xBE, 0xE4),Colors.White, null, Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0x4E, 0x7F, 0xC4),Colors.White, null, Colors.White),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0x2A, 0x52, 0x8A),Colors.White, null, Colors.White),

            new HeatMapZoneConverterBrushInfo(Colors.Transparent),
};

        /// <summary>
        /// All eight entries are identical, so this set yields the same brush at every threshold,
        /// including position 7.
        /// </summary>
        private static readonly HeatMapZoneConverterBrushInfo[] _FGBrushesInfoType4 = new HeatMapZoneConverterBrushInfo[]
{
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
            new HeatMapZoneConverterBrushInfo(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF),Colors.Black, Colors.Black, Colors.Black),
};

        /// <summary>
        /// Maps a brush-set name to a pair: the full eight-entry array, and the six entries
        /// returned by GetVisibleBrushes. Static initializers run in textual order, so this field
        /// must stay below the four arrays it reads; above them, it would capture nulls.
        /// </summary>
        static Dictionary<string, Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>> _brushSetTypes =
            new Dictionary<string, Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>>()
            {
                ["Color"] = new Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>(_FGBrushesInfoType2, GetVisibleBrushes(_FGBrushesInfoType2)),
                ["Brown"] = new Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>(_FGBrushesInfoType1, GetVisibleBrushes(_FGBrushesInfoType1)),
                ["Blue"] = new Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>(_FGBrushesInfoType3, GetVisibleBrushes(_FGBrushesInfoType3)),
                ["White"] = new Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>(_FGBrushesInfoType4, GetVisibleBrushes(_FGBrushesInfoType4))
            };

        /// <summary>
        /// The brush array that FGColor.Value, ConvertFGPToBrush and index 7 lookups read from. The
        /// constructor replaces it at once through SelectedBrushSetKey.
        /// </summary>
        HeatMapZoneConverterBrushInfo[] _allFGBrushes = _FGBrushesInfoType1;
        public HeatMapZoneConverterBrushInfo[] AllFGBrushes
        {
            get
            {
                return _allFGBrushes;
            }
        }


        /// <summary>
        /// Takes positions 0, 1 and 2 plus 4, 5 and 6, which are the same positions the
        /// constructor's thresholds use. Positions 3 and 7 are left out. Union also drops any entry
        /// equal to an earlier one under the brush-info type's equality.
        /// </summary>
        static HeatMapZoneConverterBrushInfo[] GetVisibleBrushes(HeatMapZoneConverterBrushInfo[] b)
        {
            return b.Take(3).Union(b.Skip(4).Take(3)).ToArray();
        }

        public Dictionary<string, Tuple<HeatMapZoneConverterBrushInfo[], HeatMapZoneConverterBrushInfo[]>> BrusheSetTypes
        {
            get
            {
                return _brushSetTypes;
            }
        }

        /// <summary>
        /// Starts as the first key the dictionary enumerates, which is the same key the constructor
        /// then sets again.
        /// </summary>
        string _selectedBrushSetKey = _brushSetTypes.First().Key;
        public string SelectedBrushSetKey
        {
            get
            {
                return _selectedBrushSetKey;
            }
            // A null value is ignored and leaves the current set in place. An unknown key throws
            // before any state changes, so the key and the array always stay in step.
            set
            {
                if (value == null)
                {
                    return;
                }

                if (BrusheSetTypes.ContainsKey(value) == false)
                {
                    throw new Exception("Not supperted brushset Key!");
                }

                _selectedBrushSetKey = value;
                _allFGBrushes = BrusheSetTypes[value].Item1;
                RaisePropertyChanged(nameof(SelectedBrushSetKey));
                RaisePropertyChanged(nameof(AllFGBrushes));
                var visableBrushes = BrusheSetTypes[value].Item2;

                // Assigns a new array holding the same FGColor objects, only to raise the FGColors
                // change event. FGColor.Value reads the converter's current brush array, so
                // bindings re-read it and pick up the new set's colors.
                FGColors = FGColors.ToArray();
            }
        }

        FGColor[] _FGColors;
        /// <summary>
        /// The setter takes any array and does no checks. FGPToBrush and GetFGPBrushIndex scan it
        /// in order and expect ascending keys.
        /// </summary>
        public FGColor[] FGColors
        {
            get
            {
                return _FGColors;
            }
            set
            {
                _FGColors = value;
                RaisePropertyChanged(nameof(FGColors));
            }
        }

        /// <summary>
        /// One threshold of the percentage scale. Key is the inclusive upper bound, and ColorIndex
        /// chooses a position in the owning converter's current brush array.
        /// </summary>
        public class FGColor
        {
            HeatMapZoneConverter _converter;

            private int _colorIndex;
            public int ColorIndex
            {
                get { return _colorIndex; }
                set { _colorIndex = value; }
            }

            public FGColor(double key, HeatMapZoneConverter converter, int colorIndex)
            {
                _converter = converter;
                _colorIndex = colorIndex;
                Key = key;
            }
            public double Key { get; set; }
            /// <summary>
            /// Resolved on every read, so changing the brush set or ColorIndex takes effect without
            /// rebuilding the FGColor.
            /// </summary>
            public HeatMapZoneConverterBrushInfo Value
            {
                get
                {
                    return _converter.AllFGBrushes[_colorIndex];
                }
            }

            /// <summary>
            /// The clone keeps the same converter reference as the source. In CreateCopyLink, the
            /// copy's entries therefore still read brushes from the source converter's selected
            /// set.
            /// </summary>
            public FGColor Clone()
            {
                return new FGColor(Key, _converter, _colorIndex);
            }
        }

        /// <summary>
        /// A key and value pair whose members can both be set, so entries of SizeRanges can be
        /// edited in place after the array is built.
        /// </summary>
        public class HeatMapKeyValuePair<T, V>
        {
            public T Key { get; set; }
            public V Value { get; set; }
        }

        /// <summary>
        /// Count ranges in ascending key order, each with a size. ConvertToSize picks the first
        /// entry whose key is at least the count: a count of 3 gives 12, a count of 6 falls to key
        /// 7 and gives 18, and a count of 0 gives 18.
        /// </summary>
        HeatMapKeyValuePair<int, double>[] _sizeRanges = new Dictionary<int, double>
        {
                { 0, 18 },
                { 1, 6 },
                { 2, 9 },
                { 3, 12 },
                { 4, 15 },
                { 5, 18 },
                { 7, 18 },
                { int.MaxValue, 18 }
        }.Select(v => new HeatMapKeyValuePair<int, double>() { Key = v.Key, Value = v.Value }).ToArray();

        public HeatMapKeyValuePair<int, double>[] SizeRanges
        {
            get
            {
                return _sizeRanges;
            }
        }

        /// <summary>
        /// Fixed labels that do not follow edits to SizeRanges, although SizeRangesChanged still
        /// raises a change event for them.
        /// </summary>
        public string[] SizeRangesKeysUI
        {
            get
            {
                return new string[] { "1", "2", "3", "4", "5" };
            }
        }

        /// <summary>
        /// Callers must pass the case name as a string parameter. A non-string parameter throws
        /// InvalidCastException at the cast, and a null or unknown name reaches the default case,
        /// which throws NotSupportedException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string identifier = (string)parameter;

            switch (identifier)
            {
                // Returns the converter stored under "hmZoneConverter" in the zone cell's
                // metadata. When there is no zone, no cell or no such entry, it falls back to this
                // converter.
                case "Cell_hmZoneConverter":
                    if (value == null)
                    {
                        return this;
                    }

                    if ((value is HeatMapZone) == false)
                    {
                        return this;
                    }

                    var shootingZone = value as HeatMapZone;
                    if (shootingZone.Cell == null)
                    {
                        return this;
                    }

                    if (shootingZone.Cell.CellMetadata.ContainsKey("hmZoneConverter") == false)
                    {
                        return this;
                    }

                    return shootingZone.Cell.CellMetadata["hmZoneConverter"];

                case "Cell_hmFullZoneConverter":
                    if (value == null)
                    {
                        return this;
                    }

                    if ((value is HeatMapZone) == false)
                    {
                        return this;
                    }

                    var hs = value as HeatMapZone;
                    if (hs.Cell == null)
                    {
                        return this;
                    }

                    if (hs.Cell.CellMetadata.ContainsKey("hmFullZoneConverter") == false)
                    {
                        return this;
                    }

                    return hs.Cell.CellMetadata["hmFullZoneConverter"];

                // Uses two values from the cell's metadata: a converter, and the group's stats
                // zone. It asks that converter for the ZoneItemBorder brush of the group's FGP. A
                // missing zone or cell yields null, while a missing converter or stats zone yields
                // a black brush.
                case "Cell_FullZoneBorder":
                    {
                        string converterKey = "hmFullZoneConverter";
                        string statsZoneKey = "CellGroup_ZoneStats";
                        if (value == null)
                        {
                            return null;
                        }

                        if ((value is HeatMapZone) == false)
                        {
                            return null;
                        }

                        var hz = value as HeatMapZone;
                        if (hz.Cell == null)
                        {
                            return null;
                        }

                        var converter = hz.Cell.GetCellMetadataValueOrDefault<IValueConverter>(converterKey);
                        var ssz = hz.Cell.GetCellMetadataValueOrDefault<HeatMapZone>(statsZoneKey);

                        if (ssz == null || converter == null)
                        {
                            return new SolidColorBrush(Colors.Black);
                        }

                        // A nested call into another converter, possibly this same class, with the
                        // ZoneItemBorder case. The culture is passed as null.
                        return converter.Convert(ssz.FGP, typeof(Brush), "ZoneItemBorder", null);
                    }
                // The same as Cell_FullZoneBorder, but with the sub-group keys. Only the metadata
                // keys differ.
                case "Cell_ZoneBorder":
                    {
                        string converterKey = "hmZoneConverter";
                        string statsZoneKey = "CellSubGroup_ZoneStats";
                        if (value == null)
                        {
                            return null;
                        }

                        if ((value is HeatMapZone) == false)
                        {
                            return null;
                        }

                        var hz = value as HeatMapZone;
                        if (hz.Cell == null)
                        {
                            return null;
                        }

                        var converter = hz.Cell.GetCellMetadataValueOrDefault<IValueConverter>(converterKey);
                        var ssz = hz.Cell.GetCellMetadataValueOrDefault<HeatMapZone>(statsZoneKey);

                        if (ssz == null || converter == null)
                        {
                            return new SolidColorBrush(Colors.Black);
                        }

                        return converter.Convert(ssz.FGP, typeof(Brush), "ZoneItemBorder", null);
                    }
                // These three cases differ only in the metadata keys passed to
                // ConvertToZoneForeground.
                case "Cell_MainZoneForeground":
                    return ConvertToZoneForeground(value, "hmFullZoneConverter", "CellMainGroup_ZoneStats");

                case "Cell_FullZoneForeground":
                    return ConvertToZoneForeground(value, "hmFullZoneConverter", "CellGroup_ZoneStats");

                case "Cell_ZoneForeground":
                    return ConvertToZoneForeground(value, "hmZoneConverter", "CellSubGroup_ZoneStats");

                case "sizeByIndex":

                    {

                        // The value is used as a direct position in the size table, not as a
                        // count. Index 1 gives 6. A position past the end throws, and a value that
                        // is neither an int nor a string reaches int.Parse with null and throws.
                        int index = value is int ? (int)value : int.Parse(value as string);
                        return _sizeRanges[index].Value;
                    }

                // Treats the value as a count and looks up its range. Any other value type breaks
                // out of the switch and returns null.
                case "size":

                    {
                        if (value is int || value is string)
                        {
                            return ConvertToSize(value);
                        }

                    }
                    break;

                case "sizeHexagonWidth":
                    {
                        if (value is double)
                        {
                            double v = (double)value;
                            // Only the largest size, currently 18, is widened by 3, giving 21.
                            // Smaller sizes pass through unchanged.
                            if (v == _sizeRanges.Last().Value)
                            {
                                v += 3;
                            }
                            return v;
                        }
                    }
                    break;

                case "sizeHexagonHeight":
                    {
                        if (value is double)
                        {
                            double v = (double)value;
                            // Any double is reduced by 2, so a size of 18 gives 16.
                            return v - 2;
                        }
                    }
                    break;

                case "sizetitle":
                    {
                        int i = int.Parse(value as string);

                        var s = _sizeRanges.ElementAt(i);

                        // The format puts the range key first and then the suffix, so position 5
                        // gives "5+" and position 2 gives "2". A position past the end throws in
                        // ElementAt.
                        return string.Format("{1}{0}", i == 5 ? "+" : "", s.Key);
                    }
                case "background":
                    {
                        return ConvertFGPToBrush(value).Background;
                    }
                case "foreground":
                    {
                        return ConvertFGPToBrush(value).Foreground;
                    }
                case "border":
                    {
                        return ConvertFGPToBrush(value).Border;
                    }
                // Returns 1 when the chosen brush info has a border brush and 0 otherwise, as a
                // double.
                case "borderStrokeThickness":
                    {
                        return ConvertFGPToBrush(value).Border == null ? 0d : 1d;
                    }

                case "ZoneItemBorder":
                    {
                        return ConvertFGPToBrush(value).ZoneItemBorder;
                    }

                case "visibility":
                    {
                        int i = 0;
                        if (value is int)
                        {
                            i = (int)value;
                        }

                        // Worked values: -1 and any positive value give true, while 0, other
                        // negatives and non-int values give false.
                        return i <= 0 && i != -1 ? false : true;
                    }

                case "visibility1":
                    {
                        int i = 0;
                        if (value is int)
                        {
                            i = (int)value;
                        }

                        // Read from CommonMetadata, which copies made by CreateCopyLink share. A
                        // missing or non-bool entry counts as false.
                        bool displayNumbers = TryGetMetadataValue<bool>("DisplayNumbers");

                        // Compares against the key at position 5, which is currently 5, so a count
                        // of 6 or more shows numbers when the flag is set.
                        bool displayNumbersForZoneRange = i > _sizeRanges.ElementAt(5).Key;

                        return displayNumbers && displayNumbersForZoneRange;
                    }

                case "boolvisibility":
                    {
                        bool v = false;
                        if (value is bool)
                        {
                            v = (bool)value;
                        }

                        // A boxed bool? carries a plain bool, so this check matches the same
                        // values as the one above. A null value or a non-bool value gives false.
                        if (value is bool?)
                        {
                            v = ((bool?)value).GetValueOrDefault();
                        }

                        return v;
                    }

                case "notboolvisibility":
                    {
                        bool v = false;
                        if (value is bool)
                        {
                            v = (bool)value;
                        }

                        if (value is bool?)
                        {
                            v = ((bool?)value).GetValueOrDefault();
                        }

                        return !v;
                    }

                case "legendelement":
                    {
                        // Builds a sample zone from the range key at the parsed position, with -1
                        // as the second argument.
                        var legendZone = new HeatMapZoneBase(_sizeRanges[int.Parse(value as string)].Key, -1);
                        return legendZone;
                    }

                case "CellSubGroup.LeagueAverage.ShootingZoneUIData.DefaultFontSize":
                    {
                        // Unboxes directly, so any value that is not a boxed double throws.
                        double size = (double)value;
                        return size - 2;
                    }
                case "CellSubGroup.Zone.EnhanceReadabilityBackground":
                    {
                        bool enhanceReadability = false;

                        double fp = (double)value;
                        // Only values strictly between 0 and 101 are checked; anything else gives
                        // false. With the default thresholds, 45 falls at position 3 and gives
                        // true, while 43 stays at position 2 and gives false.
                        if (fp > 0 && fp < 101)
                        {
                            enhanceReadability = GetFGPBrushIndex(fp) > 2;
                        }

                        return enhanceReadability;
                    }
                case "Zone.EnhanceReadabilityBackground":
                    {
                        // Gives a white backing when the chosen foreground is a solid white brush,
                        // and transparent in every other case, including non-solid brushes.
                        SolidColorBrush scb = ConvertFGPToBrush(value).Foreground as SolidColorBrush;

                        bool replaceColor = scb != null && scb.Color.Equals(Colors.White);

                        if (replaceColor == false)
                        {
                            return Brushes.Transparent;
                        }
                        else
                        {
                            return Brushes.White;
                        }
                    }
                default:
                    throw new NotSupportedException();
            }

            // Reached only by the cases that break out when their value type does not match.
            return null;

        }

        /// <summary>
        /// Unlike the border cases, the converter comes from the cell of the zone's ShootingZone,
        /// while the stats zone comes from the zone's own cell. Both cells must exist, or the
        /// method returns null.
        /// </summary>
        private object ConvertToZoneForeground(object value, string converterKey, string celStatsKey)
        {
            var sz = value as HeatMapZone;
            if (sz == null || sz.Cell == null || sz.ShootingZone?.Cell == null)
            {
                return null;
            }

            var converter = sz.ShootingZone.Cell.GetCellMetadataValueOrDefault<IValueConverter>(converterKey);
            var mcss = sz.Cell.GetCellMetadataValueOrDefault<HeatMapZone>(celStatsKey);

            if (mcss == null || converter == null)
            {
                return new SolidColorBrush(Colors.Black);
            }

            // Delegates to the looked-up converter's foreground case with the stats zone's FGP, so
            // that converter's brush set and thresholds decide the color.
            return converter.Convert(mcss.FGP, typeof(Brush), "foreground", null);
        }

        /// <summary>
        /// Returns default(T) when the key is missing or holds another type, so callers cannot tell
        /// an absent entry from a stored default.
        /// </summary>
        private T TryGetMetadataValue<T>(string key)
        {
            object v;
            if (!CommonMetadata.TryGetValue(key, out v))
            {
                return default(T);
            }

            if (!(v is T))
            {
                return default(T);
            }

            return (T)v;
        }

        /// <summary>
        /// Accepts a double, an int or a numeric string. Strings are parsed with the current
        /// culture, and a value of any other type reaches double.Parse with null and throws.
        /// </summary>
        private HeatMapZoneConverterBrushInfo ConvertFGPToBrush(object value)
        {
            double p;
            if (value is double d)
            {
                p = d;
            }
            else if (value is int i)
            {
                p = i;
            }
            else
            {
                p = double.Parse(value as string);
            }

            if (p < 0)
            {
                // Every negative value gets a new brush info built from fixed colors, independent
                // of the selected brush set.
                return new HeatMapZoneConverterBrushInfo(Colors.White, Colors.Black, Colors.Black);
            }
            else if (p == 101)
            {
                // Only exactly 101 selects position 7. A value of 100.5 still goes through the
                // thresholds and lands on the int.MaxValue entry.
                return _allFGBrushes[7];
            }
            else
            {
                var newBrush = FGPToBrush(p);
                return newBrush;
            }
        }

        /// <summary>
        /// Uses the same threshold search as FGPToBrush, but returns the position within FGColors
        /// instead of a brush. If no key matches, such as for NaN, it returns 0.
        /// </summary>
        private int GetFGPBrushIndex(double percent)
        {
            int fgColorsCount = FGColors.Length;

            int index = 0;

            int i = 0;
            double minRange = 0;
            for (i = 0; i < FGColors.Length; i++)
            {
                if (percent <= FGColors[i].Key)
                {
                    index = i;
                    minRange = FGColors[i].Key;
                    break;
                }
            }

            int mid = FGColors.Length / 2;

            double outLeftRangeMinValue = -1;
            if (i - 1 > 0)
            {
                outLeftRangeMinValue = FGColors[i - 1].Key;
            }
            double outRightRangeMinValue = -1;
            if (i < FGColors.Length - 1)
            {
                outRightRangeMinValue = FGColors[i + 1].Key;
            }

            // These adjustments step forward only when the next key equals the matched key, which
            // can happen once keys are edited. For example, if the first two keys were both 31, a
            // value of 20 would use position 1. With the default keys, which all differ, nothing
            // changes.
            if (i < 2)
            {
                if (outRightRangeMinValue == minRange)
                {
                    index = i + 1;
                }
            }

            // At position 2, stepping forward also requires the value to be at least 50.
            if (i == 2)
            {
                if (outRightRangeMinValue == minRange && percent >= 50)
                {
                    index = i + 1;
                }
            }

            return index;
        }

        /// <summary>
        /// Scans the thresholds in order and takes the first with percent at or below its key. For
        /// example, 40 passes 31 and 37 and stops at 43, giving ColorIndex 2. The value 55 stops at
        /// 56, giving ColorIndex 5, and 100 reaches int.MaxValue, giving ColorIndex 6.
        /// </summary>
        private HeatMapZoneConverterBrushInfo FGPToBrush(double percent)
        {
            int fgColorsCount = FGColors.Length;

            var emptyBackground = FGColors.First().Value;
            // If no key matches, as with NaN, the brush of the first threshold is returned.
            var result = emptyBackground;

            int i = 0;
            double minRange = 0;
            for (i = 0; i < FGColors.Length; i++)
            {
                if (percent <= FGColors[i].Key)
                {
                    result = FGColors[i].Value;
                    minRange = FGColors[i].Key;
                    break;
                }
            }

            int mid = FGColors.Length / 2;

            double outLeftRangeMinValue = -1;
            if (i - 1 > 0)
            {
                outLeftRangeMinValue = FGColors[i - 1].Key;
            }
            double outRightRangeMinValue = -1;
            if (i < FGColors.Length - 1)
            {
                outRightRangeMinValue = FGColors[i + 1].Key;
            }
        
            // The same equal-key step as in GetFGPBrushIndex, and it must stay in step with it.
            // The readability case uses positions from that method while colors come from this
            // one.
            if (i < 2)
            {
                if (outRightRangeMinValue == minRange)
                {
                    result = FGColors[i + 1].Value;
                }
            }

            if (i == 2)
            {
                if (outRightRangeMinValue == minRange && percent >= 50)
                {
                    result = FGColors[i + 1].Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Turns the value into a count and returns the size of the first range whose key is at
        /// least that count, plus additional.
        /// </summary>
        private double ConvertToSize(object value, int additional = 0)
        {
            int intValue = 0;
            if (value is int intVar)
            {
                intValue = intVar;
            }
            else if (value is string strVar)
            {
                // Keeps only the digit characters, so "5+" reads as 5 and "-3" reads as 3.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (var chr in (value as string))
                {
                    if (char.IsDigit(chr))
                    {
                        sb.Append(chr);
                    }
                }
                // If nothing is left to parse, TryParse fails and leaves the count at 0, which
                // maps to the first range.
                int.TryParse(sb.ToString(), out intValue);
            }

            // A fallback in case no key matches. With int.MaxValue as the last key, every int
            // finds a range.
            double size = _sizeRanges.First().Value;

            foreach (var v in _sizeRanges)
            {
                if (intValue <= v.Key)
                {
                    size = v.Value;
                    break;
                }
            }

            return size + additional;
        }

        /// <summary>
        /// Conversion runs one way only, so bindings that write back through this converter throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raised by the brush-set setter, the FGColors setter and SizeRangesChanged. Editing a
        /// SizeRanges entry or an FGColor's Key raises nothing by itself.
        /// </summary>
        void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Call this after editing SizeRanges entries in place, since the pair objects do not raise
        /// events themselves.
        /// </summary>
        public void SizeRangesChanged()
        {
            RaisePropertyChanged("SizeRanges");
            RaisePropertyChanged(nameof(SizeRangesKeysUI));
        }

        /// <summary>
        /// Returns a converter that has the same brush set and copies of the thresholds. The size
        /// table and CommonMetadata are shared by reference, so edits to either show in both
        /// converters, while Metadata stays separate.
        /// </summary>
        public HeatMapZoneConverter CreateCopyLink(bool revertFGColorValues)
        {
            HeatMapZoneConverter copy = new HeatMapZoneConverter();
            copy.SelectedBrushSetKey = SelectedBrushSetKey;
            // Clone keeps the source converter reference, so these entries resolve Value through
            // this converter's brush array rather than through the copy's.
            copy.FGColors = this.FGColors.Select(v => v.Clone()).ToArray();
            if (revertFGColorValues)
            {
                // Swaps ColorIndex values end to end while leaving the keys in place. With the six
                // default thresholds, indices 0,1,2,4,5,6 become 6,5,4,2,1,0. An odd count would
                // leave the middle entry unchanged.
                for (int i = 0; i < copy.FGColors.Length / 2; i++)
                {
                    var otherIndex = (copy.FGColors.Length - i - 1);
                    int newBrushIndex = copy.FGColors[i].ColorIndex;

                    copy.FGColors[i].ColorIndex = copy.FGColors[otherIndex].ColorIndex;
                    copy.FGColors[otherIndex].ColorIndex = newBrushIndex;
                }
            }
            // Assigned after the constructor has run, so both fields replace the copy's own fresh
            // instances.
            copy._sizeRanges = this._sizeRanges;
            copy._commonMetadata = this._commonMetadata;

            return copy;
        }
        /// <summary>
        /// Shared with every copy made by CreateCopyLink, and read by the visibility1 case.
        /// </summary>
        Dictionary<string, object> _commonMetadata = new Dictionary<string, object>();
        public Dictionary<string, object> CommonMetadata
        {
            get { return _commonMetadata; }
        }
        /// <summary>
        /// Belongs to each instance alone. CreateCopyLink gives the copy a new, empty dictionary.
        /// </summary>
        Dictionary<string, object> _metadata = new Dictionary<string, object>();
        public Dictionary<string, object> Metadata
        {
            get { return _metadata; }
        }
    }
}
