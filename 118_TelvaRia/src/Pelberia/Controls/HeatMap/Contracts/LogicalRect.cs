/*
 * Models a rectangle given by X, Y, Width and Height, where the private _defaultRectBehavior flag
 * decides which horizontal edge Y is. When the flag is true, Y is the top edge and values grow
 * downward, as in screen coordinates. When it is false, Y is the bottom edge and Top lies at Y +
 * Height. AddHeightToY and GetHeightDiffFromY measure from Top in whichever direction leads into
 * the rectangle, so callers need not know the orientation.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Linq;

namespace Pelberia.Controls.HeatMap.Contracts
{
    [TypeConverter(typeof(LogicalRectTypeConverter))]
    public class LogicalRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        private bool _defaultRectBehavior;


        /// <summary>
        /// With the flag false, Y = 10 and Height = 5 give Top 15 and Bottom 10; with it true, Top
        /// 10 and Bottom 15.
        /// </summary>
        public double Top
        {
            get { if (_defaultRectBehavior == true)
                {
                    return Y;
                }
                else
                {
                    return Y + Height;
                }
                
                }
        }

        public double Bottom
        {
            get
            {
                if (_defaultRectBehavior == true)
                {
                    return Y + Height;
                }
                else
                {
                    return Y;
                }
            }
        }

        public double Left
        {
            get { return X; }
        }

        public double Right
        {
            get { return X + Width; }
        }

        /// <summary>
        /// Returns the y that lies height below Top, toward Bottom: with the flag false, Top 15 and
        /// height 2 give 13.
        /// </summary>
        public double AddHeightToY(double height)
        {
            if (_defaultRectBehavior == true)
            {
                return Top + height;
            }
            else
            {
                return Top - height;
            }
            
        }

        /// <summary>
        /// Inverse of AddHeightToY: with the flag false, Top 15 and y 13 give 2.
        /// </summary>
        public double GetHeightDiffFromY(double y)
        {
            if (_defaultRectBehavior == true)
            {
                return y - Top;
            }
            else
            {
                return Top - y;
            }
        }



    }

    public class LogicalRectTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Accepts "x,y" or "x,y,w,h" with commas or semicolons; parsing uses the invariant culture,
        /// and more than two but fewer than four parts throws.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var parts = (value as string).Split(new[] { ',', ';'});
            var logicalRect = new LogicalRect();
            logicalRect.X = Double.Parse(parts[0], CultureInfo.InvariantCulture);
            logicalRect.Y = Double.Parse(parts[1], CultureInfo.InvariantCulture);
            // With exactly two parts, such as "1;2", Width and Height stay 0.
            if (parts.Length > 2)
            {
                logicalRect.Width = Double.Parse(parts[2], CultureInfo.InvariantCulture);
                logicalRect.Height = Double.Parse(parts[3], CultureInfo.InvariantCulture);
            }
            return logicalRect;
        }
    }
}
