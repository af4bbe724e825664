/*
 * Range filters that round-trip through a compact text form. HeatMapRangeFilterValueBase<T> keeps
 * a minimum, a maximum and an exclude flag and writes them as "!(min-max)". Its Parse must pick
 * the right '-' as the separator, because either bound may be negative;
 * HeatMapRangeFilterNullIntValue fixes T to int?. HeatMapRangeFilterShotDistanceValue adds a
 * second range, a bit set in CheckBoxIndex and a distance switch, written as six '-'-separated
 * fields. In both classes, equality compares the fields and the hash comes from the text form.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Pelberia.HeatMap.PivotEx
{
    public class HeatMapRangeFilterValueBase<T>:IComparable

    {
        public override bool Equals(object obj)
        {

            var tobj = obj as HeatMapRangeFilterValueBase<T>;
            if (tobj != null && tobj.MinValue.Equals( MinValue) &&
                tobj.MaxValue.Equals(MaxValue) 
                && tobj.Exclude == Exclude)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Built from ToString, so two values that Equals accepts produce the same text and the
        /// same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public Boolean Exclude { get; set; }
        public T MinValue { get; set; }
        public T MaxValue { get; set; }


        /// <summary>
        /// Exclude true, MinValue 3 and MaxValue 7 give "!(3-7)". A null bound prints as nothing,
        /// as in "(-7)", and a negative minimum gives "(-5-3)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}({1}-{2})",
                Exclude ? "!" : "", MinValue, MaxValue);
        }

        /// <summary>
        /// Drops every '!' and both parentheses, then picks the separator from the dash positions.
        /// One dash splits there ("3-7", "-7", "3-"). Two adjacent dashes mean a negative maximum,
        /// so the first one splits ("3--5" gives 3 and -5). Two dashes apart mean a negative
        /// minimum, so the second splits ("-5-3"). Three or more also take the second ("-5--3"
        /// gives -5 and -3). Exclude comes only from a leading '!'.
        /// </summary>
        public static RT Parse<RT>(string value) where RT : HeatMapRangeFilterValueBase<T>,  new()
        {
           

            bool exclude = value.StartsWith("!");
            value = value.Replace("!", "");

            value = value.Replace("(", "").Replace(")", "");

            string[] parts = new[] { "", "" };
            List<int> indexes = new List<int>();


            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '-')
                {
                    indexes.Add(i);
                }
            }

            int splitIndex = 0;
            if (indexes.Count == 1)
            {
                splitIndex = indexes[0];

            }
            else if (indexes.Count > 2)
            {
                splitIndex = indexes[1];
            }
            else if (indexes.Count == 2)
            {
                if (indexes[1] == indexes[0] + 1)
                {
                    splitIndex = indexes[0];
                }
                else
                {
                    splitIndex = indexes[1];
                }
            }



            parts[0] = value.Substring(0, splitIndex);
            if (splitIndex + 1 < value.Length)
                parts[1] = value.Substring(splitIndex + 1);


            T minValue = default(T);
            T maxValue = default(T);
            
            // An empty side, such as the minimum in "(-7)" or the maximum in "(3-)", keeps
            // default(T), which is null for int?, so ToString output parses back to an equal
            // value.
            if (parts.Length>=1 && !string.IsNullOrEmpty( parts[0]))
            {
                minValue = ParseValue(parts[0]);
            }

            if (parts.Length>1 && ! string.IsNullOrEmpty(parts[1]))
            {
                maxValue = ParseValue(parts[1]);
            }
            RT res = new RT();
            res.MinValue = minValue;
            res.MaxValue = maxValue;
            res.Exclude = exclude;
            
            return res;
        }
        /// <summary>
        /// Only int and int? are parsed, using int.Parse under the current culture; for any other T
        /// the text is ignored and default(T) is returned.
        /// </summary>
        public static T ParseValue(string value)
        {
            
            Object result = default(T);
            if (typeof(T) == typeof(int) || typeof(T) ==typeof( int?))
            {
                result = int.Parse(value);
            }
            return (T) result;
        }




        /// <summary>
        /// Compares the ToString text against obj with string.CompareTo(object), a
        /// culture-sensitive comparison that takes a string or null as obj.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ToString().CompareTo(obj);
        }

        /// <summary>
        /// MemberwiseClone copies MinValue, MaxValue and Exclude; for a value type T such as int?
        /// the copy is independent of the original.
        /// </summary>
        public HeatMapRangeFilterValueBase<T> Clone()
        {
            return (HeatMapRangeFilterValueBase<T>)this.MemberwiseClone();
        }
    }

    public class HeatMapRangeFilterNullIntValue : HeatMapRangeFilterValueBase<int?>
    {
        /// <summary>
        /// Hides the generic base Parse so callers get a HeatMapRangeFilterNullIntValue straight
        /// from a string.
        /// </summary>
        public static new HeatMapRangeFilterNullIntValue Parse(String value)
        {
            return HeatMapRangeFilterValueBase<int?>.Parse<HeatMapRangeFilterNullIntValue>(value);
        }
    }

    public class HeatMapRangeFilterShotDistanceValue : IComparable
    {
        /// <summary>
        /// Compares all seven properties, so values that differ only in CheckBoxIndex or
        /// IsDistanceChecked are unequal; ToString, which feeds GetHashCode, includes the same
        /// seven.
        /// </summary>
        public override bool Equals(object obj)
        {
            var tobj = obj as HeatMapRangeFilterShotDistanceValue;
            if (tobj != null && tobj.MinValue.Equals(MinValue) && tobj.MaxValue.Equals(MaxValue) && tobj.Exclude == Exclude
                && tobj.LMinValue.Equals(LMinValue) && tobj.LMaxValue.Equals(LMaxValue) && tobj.CheckBoxIndex.Equals(CheckBoxIndex) && tobj.IsDistanceChecked == IsDistanceChecked)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public Boolean Exclude { get; set; }
        public int? MinValue { get; set; }
        public int? MaxValue { get; set; }
        public int? LMinValue { get; set; }
        public int? LMaxValue { get; set; }

        public int? CheckBoxIndex { get; set; }
        public bool IsDistanceChecked { get; set ; }


        /// <summary>
        /// Exclude false, MinValue 10, MaxValue 20, no LMinValue or LMaxValue, CheckBoxIndex 6 and
        /// IsDistanceChecked true give "(10-20---6-1)".
        /// </summary>
        public override string ToString()
        {
            return $"{(Exclude ? "!" : "")}({MinValue}-{MaxValue}-{LMinValue}-{LMaxValue}-{CheckBoxIndex}-{(IsDistanceChecked? 1 : 0)})";
        }

        public static HeatMapRangeFilterShotDistanceValue Parse(string value)
        {
            bool exclude = value.StartsWith("!");
            value = value.Replace("!", "");

            value = value.Replace("(", "").Replace(")", "");
            var indexes = new List<int>();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '-')
                {
                    indexes.Add(i);
                }
            }


            // Every '-' splits, so "10-20---6-1" becomes "10", "20", "", "", "6", "1"; the empty
            // fields stay null and the values written above come back.
            var parts = value.Split('-');

            int? minValue = null;
            int? maxValue = null;
            int? lMinValue = null;
            int? lMaxValue = null;
            int? checkBoxIndex = null;
            bool IsDistanceChecked = false;
            
            if (parts.Length >= 1 && !string.IsNullOrEmpty(parts[0]))
            {
                minValue = Convert.ToInt32(parts[0]);
            }

            if (parts.Length > 1 && !string.IsNullOrEmpty(parts[1]))
            {
                maxValue = Convert.ToInt32(parts[1]);
            }

            if (parts.Length > 2 && !string.IsNullOrEmpty(parts[2]))
            {
                lMinValue = Convert.ToInt32(parts[2]);
            }

            if (parts.Length > 3 && !string.IsNullOrEmpty(parts[3]))
            {
                lMaxValue = Convert.ToInt32(parts[3]);
            }

            if (parts.Length > 4 && !string.IsNullOrEmpty(parts[4]))
            {
                checkBoxIndex = Convert.ToInt32(parts[4]);
            }

            if (parts.Length > 5 && !string.IsNullOrEmpty(parts[5]))
            {
                // The last field is set by "1", which is what ToString writes, or by "true" in any
                // letter case through bool.TryParse.
                IsDistanceChecked = parts[5] == "1" || (bool.TryParse(parts[5], out bool parsedChecked) && parsedChecked);
            }



            return new HeatMapRangeFilterShotDistanceValue()
            {
                MinValue = minValue,
                MaxValue = maxValue,
                LMinValue = lMinValue,
                LMaxValue = lMaxValue,
                Exclude = exclude,
                CheckBoxIndex = checkBoxIndex,
                IsDistanceChecked = IsDistanceChecked

            };


        }

        /// <summary>
        /// IsShort, IsMedium and IsLong are bits 2, 4 and 8 of CheckBoxIndex. A null index reads as
        /// all false, because null &amp; 2 is null and null &gt; 0 is false. The setters first turn
        /// a null index into 0 so the bit operations yield a value. For example, index 6 has
        /// IsShort and IsMedium set, and setting IsLong then gives 14.
        /// </summary>
        public bool IsShort
        {
            get { 
                return (CheckBoxIndex & 2) > 0 ? true : false;
            }
            set {
                if (CheckBoxIndex == null)
                {
                    CheckBoxIndex = 0;
                }

                this.CheckBoxIndex = value == true ? CheckBoxIndex | 2 : CheckBoxIndex & ~2;
                    
            }
        }

        public bool IsMedium
        {
            get
            {
                return (CheckBoxIndex & 4) > 0 ? true : false;
            }
            set
            {
                if (CheckBoxIndex == null)
                {
                    CheckBoxIndex = 0;
                }

                this.CheckBoxIndex = value == true ? CheckBoxIndex | 4 : CheckBoxIndex & ~4;

            }
        }

        public bool IsLong
        {
            get
            {
                return (CheckBoxIndex & 8) > 0 ? true : false;
            }
            set
            {
                if (CheckBoxIndex == null)
                {
                    CheckBoxIndex = 0;
                }

                this.CheckBoxIndex = value == true ? CheckBoxIndex | 8 : CheckBoxIndex & ~8;

            }
        }
        public int CompareTo(object obj)
        {
            return ToString().CompareTo(obj);
        }

        /// <summary>
        /// Every field is a value type, so this shallow MemberwiseClone gives a fully independent
        /// copy.
        /// </summary>
        public HeatMapRangeFilterShotDistanceValue Clone()
        {
            return (HeatMapRangeFilterShotDistanceValue)this.MemberwiseClone();
        }
    }
}
