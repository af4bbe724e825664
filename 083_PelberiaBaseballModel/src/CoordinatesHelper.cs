/*
 * Converts coordinates for two diagrams. Pitch maps MLB-style px/pz plate locations into a ±50 box
 * around the strike zone and into a 0–1 visual square, and back again. It also classifies a
 * location into a numbered region from 1 to 33. Field scales field positions to and from a reduced
 * space and to relative and canvas positions, and asks an IFieldZoneCalculator for the zone of a
 * point. Most conversions pass through Round, so values are cut to five decimals and a round trip
 * only approximately restores the input.
 */
using System;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model
{
	/// <summary>
	/// Static class, which have a functionality the same as in ITG, so we can receive PitchLocation!!! 
	/// </summary>
	public static class CoordinatesHelper
	{
		private static double Round(double value)
		{
			return Math.Round(value, 5);
		}

		#region Pitch class with needed functionalities	
		/// <summary>
		/// Pitch class for pitch positions!!!
		/// </summary>
		public static class Pitch
		{
			public const double DefaultSzTop = 3.5;
			public const double DefaultSzBot = 1.5;

			/// <summary>
			/// This is the fixed box width in px units, centred on px 0, so the box spans about
			/// -2.597 to 2.597 whatever the zone height.
			/// </summary>
			private const double TotalWidth = 5.194444444444445;

			private static void GetTotalWidth(out double totalWidth, out double pminx, out double pmaxx)
			{
				totalWidth = TotalWidth;
				pminx = -totalWidth / 2;
				pmaxx = totalWidth / 2;
			}

			/// <summary>
			/// The box height follows the strike zone: the zone fills 0.3454 of it, with 0.3483
			/// below and 0.3063 above, and the three shares sum to 1. A third-height below 1/3,
			/// including a negative one when szTop is under szBot, is replaced by 2/3. With the
			/// defaults 3.5 and 1.5, h is 2/3, totalHeight is about 5.790, pminy about -0.517 and
			/// pmaxy about 5.274.
			/// </summary>
			private static void GetTotalHeight(double szTop, double szBot, out double totalHeight, out double pminy, out double pmaxy)
			{
				double h = (szTop - szBot) / 3.0;
				if (h < 1.0 / 3.0)
					h = 2.0 / 3.0;

				const double topCoefficient = 0.3063;
				const double heightCoefficient = 0.3454;
				const double bottomCoefficient = 0.3483;

				totalHeight = h * 3 / heightCoefficient;

				pminy = szBot - totalHeight * bottomCoefficient;
				pmaxy = szTop + totalHeight * topCoefficient;
			}
			
			/// <summary>
			/// Each axis is scaled linearly into [-50, 50] and then negated, so the largest px and
			/// the highest pz land at -50. With the default heights, px 0 and pz 2.5 give x 0 and y
			/// about -2.10, since (2.5 + 0.517) / 5.790 is about 0.521. Points outside the box are
			/// not clamped.
			/// </summary>
			public static bool FromMLB(double px, double pz, double szTop, double szBot, 
				out double x, out double y)
			{
				Safe(ref szTop, ref szBot);

				//zero case
				if (pz == 0)
				{
					// A pz of exactly 0 marks a missing location, whatever px is.
					x = y = Double.NaN;
					return false;
				}				

				double pminx;
				double pmaxx;
				double totalWidth;
				GetTotalWidth(out totalWidth, out pminx, out pmaxx);

				x = 100.0 * (px - pminx) / (pmaxx - pminx) - 50;
				x = -x;

				double totalHeight;
				double pminy;
				double pmaxy;
				GetTotalHeight(szTop, szBot, out totalHeight, out pminy, out pmaxy);

				y = 100 * (pz - pminy) / (pmaxy - pminy) - 50;
				y = -y;

				x = Round(x);
				y = Round(y);

				return true;
			}

			/// <summary>
			/// This is the inverse of FromMLB before rounding: negate, then scale [-50, 50] back
			/// across the box. NaN in either coordinate yields px = pz = 0, which FromMLB treats as
			/// missing, so a missing point survives a round trip in either direction.
			/// </summary>
			public static bool ToMLB(double x, double y, double szTop, double szBot,
				out double px, out double pz)
			{
				Safe(ref szTop, ref szBot);

				if (Double.IsNaN(x) || Double.IsNaN(y))
				{
					px = pz = 0;
					return false;
				}

				double pminx;
				double pmaxx;
				double totalWidth;
				GetTotalWidth(out totalWidth, out pminx, out pmaxx);

				double totalHeight;
				double pminy;
				double pmaxy;
				GetTotalHeight(szTop, szBot, out totalHeight, out pminy, out pmaxy);
				
				x = -x;
				px = pminx + (x + 50) * (pmaxx - pminx) / 100.0;

				y = -y;
				pz = pminy + (y + 50) * (pmaxy - pminy) / 100.0;

				px = Round(px);
				pz = Round(pz);

				return true;
			}

			public static bool FromMLB(double px, double pz, 
				out double x, out double y)
			{
				return FromMLB(px, pz, DefaultSzTop, DefaultSzBot, out x, out y);
			}
			public static bool ToMLB(double x, double y, 
				out double px, out double pz)
			{
				return ToMLB(x, y, DefaultSzTop, DefaultSzBot, out px, out pz);
			}
            /// <summary>
            /// The ±50 values are shifted to [0, 1] by (v + 50) / 100, so 0 on x is the largest px
            /// in the box and 0 on y is its top edge. A missing pz of 0 stays NaN.
            /// </summary>
            public static bool FromMLBToVisual(double px, double pz, double szTop, double szBot,
                out double x, out double y)
            {
                bool ret = FromMLB(px, pz, szTop, szBot, out var pixels_x, out var pixels_y);

                x = (pixels_x + 50.0) / 100.0;
                y = (pixels_y + 50.0) / 100.0;

                return ret;
            }

            public static bool FromMLBToVisual(double px, double pz,
               out double x, out double y)
            {
                return FromMLBToVisual(px, pz, DefaultSzTop, DefaultSzBot, out x, out y);
            }

            /// <summary>
            /// Undoes the visual shift with v * 100 - 50 before calling ToMLB, so 0.5, 0.5 is the
            /// box centre.
            /// </summary>
            public static bool FromVisualToMLB(double x, double y, double szTop, double szBot,
                out double px, out double pz)
            {
                double pixels_x = x * 100.0 - 50.0;
                double pixels_y = y * 100.0 - 50.0;

                return ToMLB(pixels_x, pixels_y, szTop, szBot, out px, out pz);
            }

            public static bool FromVisualToMLB(double x, double y,
               out double px, out double pz)
            {
                return FromVisualToMLB(x, y, DefaultSzTop, DefaultSzBot, out px, out pz);
            }

            /// <summary>
            /// If either height is at or below 0.001, both heights are replaced by the defaults,
            /// not only the bad one. An inverted zone is not rejected here and instead gets the
            /// fallback in GetTotalHeight.
            /// </summary>
            private static void Safe(ref double szTop, ref double szBot)
			{
				if (szTop <= 1e-3 || szBot <= 1e-3)
				{
					szTop = DefaultSzTop;
					szBot = DefaultSzBot;
				}
			}

			/// <summary>
			/// The limits are fixed ±50 box values with open bounds and do not follow szTop or
			/// szBot. NaN counts as outside.
			/// </summary>
			public static bool IsInStrikeZoneVisual(double x, double y)
			{
				if (Double.IsNaN(x) || Double.IsNaN(y))
					return false;

				return x > -13.5
                       && x < 13.5
					   && y > -19.0
					   && y < 14.5;
			}

            /// <summary>
            /// x and y are ±50 box values read against the default 1.5 to 3.5 zone. ToMLB's result
            /// is ignored, so NaN input becomes px = pz = 0 and classifies as 32.
            /// </summary>
            public static int GetPitchLocationZone(double x, double y)
			{
                ToMLB(x, y, out var MLBpx, out var MLBpz);
                return CalculatePitchZoneForMLB(DefaultSzTop, DefaultSzBot, MLBpz, MLBpx);
			}
            #region ZoneCalculation
            /// <summary>
            /// Regions are tested in order and the first match wins. Plate width and zone height
            /// are each split into thirds, giving cells 1 to 9, left to right by increasing px and
            /// top to bottom. A band 0.245 deep around the zone holds 10 to 25, and everything
            /// further out is 26 to 33, with 26, 28, 31 and 33 at the corners. With the defaults,
            /// px 0.5 and pz 3.0 lie between 0.236 and 0.708 and above 2.833, so the result is 3.
            /// Input matching nothing, such as NaN, throws.
            /// </summary>
            private static int CalculatePitchZoneForMLB(double SzTop, double SzBot, double Pz, double Px)
            {                
                double h = SzTop - SzBot;
                double TotalWidth = 1.4166666666666667;
                double olinewidth = TotalWidth / 2;
                double olineheight = 0.49 / 2;
            
                if (Math.Abs(Px) <= TotalWidth / 6 && Pz <= SzTop && Pz > SzTop - h / 3)
                {
					return 2;
				}

                if (Math.Abs(Px) <= TotalWidth / 6 && Pz <= (SzTop - h / 3) && Pz >= (SzBot + h / 3))
				{
					return 5;
				}

                if (Math.Abs(Px) <= TotalWidth / 6 && Pz >= SzBot && Pz < (SzBot + h / 3))
				{
					return 8;
				}
				
                if (Math.Abs(Px) <= TotalWidth / 6 && Pz > SzTop && Pz <= (SzTop + olineheight))
				{
					return 12;
				}
				
                if (Math.Abs(Px) <= TotalWidth / 6 && Pz < SzBot && Pz >= (SzBot - olineheight))
				{
					return 23;
				}
			
                if (Px >= -olinewidth && Px < -TotalWidth / 6 && Pz <= SzTop && Pz > SzTop - h / 3)
				{
					return 1;
				}
				
                if (Px >= -olinewidth && Px < -TotalWidth / 6 && Pz <= (SzTop - h / 3) && Pz >= (SzBot + h / 3))
				{
					return 4;
				}
				
                if (Px >= -olinewidth && Px < -TotalWidth / 6 && Pz >= SzBot && Pz < (SzBot + h / 3))
				{
					return 7;
				}
				
                if (Px >= -olinewidth && Px < -TotalWidth / 6 && Pz > SzTop && Pz <= (SzTop + olineheight))
				{
					return 11;
				}
				
                if (Px >= -olinewidth && Px < -TotalWidth / 6 && Pz < SzBot && Pz >= (SzBot - olineheight))
				{
					return 22;
				}
			
                if (Px > TotalWidth / 6 && Px <= olinewidth && Pz <= SzTop && Pz > (SzTop - h / 3))
				{
					return 3;
				}
				
                if (Px > TotalWidth / 6 && Px <= olinewidth && Pz <= (SzTop - h / 3) && Pz >= (SzBot + h / 3))
				{
					return 6;
				}
				
                if (Px > TotalWidth / 6 && Px <= olinewidth && Pz >= SzBot && Pz < (SzBot + h / 3))
				{
					return 9;
				}
				
                if (Px > TotalWidth / 6 && Px <= olinewidth && Pz > SzTop && Pz <= (SzTop + olineheight))
				{
					return 13;
				}
				
                if (Px > TotalWidth / 6 && Px <= olinewidth && Pz < SzBot && Pz >= (SzBot - olineheight))
				{
					return 24;
				}
			
                if (Px >= (-olinewidth - olineheight) && Px < -olinewidth && Pz > SzTop && Pz <= (SzTop + olineheight))
				{
					return 10;
				}
				
                if (Px >= (-olinewidth - olineheight) && Px < -olinewidth && Pz <= SzTop && Pz > (SzTop - h / 3))
				{
					return 15;
				}
				
                if (Px >= (-olinewidth - olineheight) && Px < -olinewidth && Pz <= (SzTop - h / 3) && Pz >= (SzBot + h / 3))
				{
					return 17;
				}
				
                if (Px >= (-olinewidth - olineheight) && Px < -olinewidth && Pz >= SzBot && Pz < (SzBot + h / 3))
				{
					return 19;
				}
				
                if (Px >= (-olinewidth - olineheight) && Px < -olinewidth && Pz < SzBot && Pz >= (SzBot - olineheight))
				{
					return 21;
				}
			
                if (Px <= olinewidth + olineheight && Px > olinewidth && Pz > SzTop && Pz <= (SzTop + olineheight))
				{
					return 14;
				}
				
                if (Px <= olinewidth + olineheight && Px > olinewidth && Pz <= SzTop && Pz > (SzTop - h / 3))
				{
					return 16;
				}
				
                if (Px <= olinewidth + olineheight && Px > olinewidth && Pz <= (SzTop - h / 3) && Pz >= (SzBot + h / 3))
				{
					return 18;
				}
				
                if (Px <= olinewidth + olineheight && Px > olinewidth && Pz >= SzBot && Pz < (SzBot + h / 3))
				{
					return 20;
				}
				
                if (Px <= olinewidth + olineheight && Px > olinewidth && Pz < SzBot && Pz >= (SzBot - olineheight))
				{
					return 25;
				}
			
                if (Math.Abs(Px) <= olinewidth && Pz > SzTop + olineheight)
				{
					return 27;
				}
				
                if (Math.Abs(Px) <= olinewidth && Pz < SzBot - olineheight)
				{
					return 32;
				}
			
                if (Pz >= SzBot && Pz <= SzTop && Px < -olinewidth - olineheight)
				{
					return 29;
				}
				
                if (Pz >= SzBot && Pz <= SzTop && Px > olinewidth + olineheight)
				{
					return 30;
				}
			
                // The 10, 14, 21 and 25 tests here cover the same points as the earlier ones, so
                // the result comes from those. The else branches catch points beyond the band
                // diagonally.
                if (Pz > SzTop && Px < -olinewidth && Pz <= (SzTop + olineheight) && Px >= (-olinewidth - olineheight))
				{
					return 10;
				}
                else if (Pz > SzTop && Px < -olinewidth)
				{
					return 26;
				}
			
                if (Pz > SzTop && Px > olinewidth && Pz <= (SzTop + olineheight) && Px <= (olinewidth + olineheight))
				{
					return 14;
				}
                else if (Pz > SzTop && Px > olinewidth)
				{
					return 28;
				}
			
                if (Pz < SzBot && Px < -olinewidth && Pz >= (SzBot - olineheight) && Px >= (-olinewidth - olineheight))
				{
					return 21;
				}
                else if (Pz < SzBot && Px < -olinewidth)
				{
					return 31;
				}
			
                if (Pz < SzBot && Px > olinewidth && Pz >= (SzBot - olineheight) && Px <= (olinewidth + olineheight))
				{
					return 25;
				}
                else
				{
					if (Pz < SzBot && Px > olinewidth)
					{
						return 33;
					}
				}

				throw new ArgumentOutOfRangeException("Pitch.Px and Pitch.Pz does not fall into any region.");
			}
            #endregion ZoneCalculation
        }		
		#endregion

		#region Field
		/// <summary>
		/// The reduced form divides by 5 for baseball or 3 for softball and is clamped to x in
		/// [-55, 55] and y in [-8, 92]. The relative and canvas forms span the whole field drawing.
		/// </summary>
		public static class Field
		{
			private const double FloatingPointPrecision = 0.001;

			private const double MLBKoef = 5;
			private const double SoftballKoef = 3;

			private const double MLBYOffset = 0;
			private const double SoftballYOffset = 0;
			private const double MLBYLoggedOffset = 30;
			private const double SoftballYLoggedOffset = 17.5;
			

			//sizes of canvas images
			private const double CanvasWidth = 614;
			private const double CanvasHeight = 523;

			//MLB field size
			private const double MlbWidth = 536.78;
			private const double MlbHeight = 456.12;

			//SoftBall field size
			private const double SoftballWidth = 311.13;
			private const double SoftballHeight = 263.295;

			public static double CalculationKoef(bool isBaseball)
			{
				return isBaseball ? MLBKoef : SoftballKoef;
			}
			public static double YOffset(bool isBaseball)
			{
				return isBaseball ? MLBYOffset : SoftballYOffset;
			}

			public static double YLoggedOffset(bool isBaseball)
			{
				return isBaseball ? MLBYLoggedOffset : SoftballYLoggedOffset;
			}

			public static double TotalWidth(bool isBaseball) 
			{ 
				return isBaseball ? MlbWidth : SoftballWidth;
			}
			public static double TotalHeight(bool isBaseball)
			{
				return isBaseball ? MlbHeight : SoftballHeight;
			}			

			/// <summary>
			/// A point within 0.001 of (0, -YLoggedOffset) is stored as (0, 0), which ToMLB keeps
			/// and CalculateFieldZone treats as no position. For baseball, mx 100 and my 250 give x
			/// 20 and y 50, while mx 400 gives 80, clamped to 55. Clamped points don't round-trip.
			/// </summary>
			public static bool FromMLB(bool isBaseball, double mx, double my, out double x, out double y)
			{
				// When found 0 then save 0
				if (Math.Abs(mx) < FloatingPointPrecision && Math.Abs(my + YLoggedOffset(isBaseball)) < FloatingPointPrecision)
				{
					x = y = 0;
					return true;
				}

				x = Round(mx / CalculationKoef(isBaseball));
				y = Round((my + YOffset(isBaseball)) / CalculationKoef(isBaseball));

				if (x > 55) x = 55;
				if (x < -55) x = -55;
				if (y > 92) y = 92;
				if (y < -8) y = -8;

				return true;
			}

			/// <summary>
			/// Multiplies by the sport factor and subtracts YOffset. A point within 0.001 of (0, 0)
			/// is returned as exactly (0, 0), so the no-position value survives. Always returns
			/// true.
			/// </summary>
			public static bool ToMLB(bool isBaseball, double x, double y, out double mx, out double my)
			{
				if (Math.Abs(x) < FloatingPointPrecision && Math.Abs(y) < FloatingPointPrecision)
				{
					mx = 0;
					my = 0;
				}
				else
				{
					mx = x * CalculationKoef(isBaseball);
					my = y * CalculationKoef(isBaseball) - YOffset(isBaseball);
				}

				return true;
			}

			/// <summary>
			/// Converts visual coordinates to MLB coordinates.
			/// 
			/// Relative X coordinate should be in range [0, 1], 0 is left side of the field,
			///  1 is right side of the field 
			/// Relative Y coordinate should be in range [0, 1], 0 is home plate,
			///  1 is from center field (0 X relative) toward outfield
			/// 
			/// MLB coordinates are the following
			///  0, 0 is home plate. Field width is in range [-267.39, +267.39], while height can be unlimited
			/// </summary>
			/// <param name="isBaseball">True for a baseball field, false for a softball field.</param>
			/// <param name="relativeX">X coordinate in range [0, 1], 0 is left side of the field, 1 is right side of the field</param>
			/// <param name="relativeY">Y coordinate in range [0, 1], 0 is home plate, 1 is from center field toward outfield</param>
			/// <param name="mlbX">X position in MLB coordinates.</param>
			/// <param name="mlbY">Y position in MLB coordinates.</param>
			public static void ConvertVisualPositionToMlbPosition(
				bool isBaseball,
				double relativeX,
				double relativeY,
				out double mlbX,
				out double mlbY)
			{
				// In MLB coordinates, field width is in range of [-267.39, +267.39] which would be a total of TotalWidth(true) which is 536.78
				mlbX = TotalWidth(isBaseball) / 2 * -1 + relativeX * TotalWidth(isBaseball);
				
				// In MLB coordinates, 0 Y would be the home plate, -Offset would be the bottom of the field, and TotalHeight would be the fence
				// Relative Y is flipped and in range of [0,1] representing the percentage of how far is the Y from the home plate
				mlbY = -YLoggedOffset(isBaseball) + (1 - relativeY) * TotalHeight(isBaseball);
			}

			/// <summary>
			///  FieldZone functionalities
			/// </summary>
			/// <param name="fieldZoneCalculator">Calculator of the field zone</param>
			/// <param name="x">Field coordinate X</param>
			/// <param name="y">Field coordinate Y</param>
			public static FieldZone CalculateFieldZone(
                IFieldZoneCalculator fieldZoneCalculator, bool isBaseball, double x, double y)
			{
                double mx;
                double my;
                ToMLB(isBaseball, x, y, out mx, out my);
				// A scaled point at (0, 0) means no position, so Unknown is returned without
				// asking the calculator.
				if (Math.Abs(mx) < FloatingPointPrecision && Math.Abs(my) < FloatingPointPrecision)
				{
                    return FieldZone.Unknown;
				}

                // On Unknown, mx moves 1 unit toward 0 (an mx of 0 becomes -1) and the calculator
                // is asked again. If the answer is still Unknown and my is not negative, my is
                // lowered by 1, keeping the mx change, for one last try. The final result may
                // still be Unknown.
                var _fieldZone = fieldZoneCalculator.CalculateFieldZone(isBaseball, mx, my);

				// field zone is not in the limits
				if (_fieldZone == FieldZone.Unknown)
				{
					// Build in small offset		
					if (mx >= 0)
						mx -= 1;
					else
						mx += 1;

					_fieldZone = fieldZoneCalculator.CalculateFieldZone(isBaseball, mx, my);

					if (_fieldZone == FieldZone.Unknown && my >= 0)
					{
						my -= 1;
						
                        _fieldZone = fieldZoneCalculator.CalculateFieldZone(isBaseball, mx, my);
					}
				}
				return _fieldZone;
			}

			/// <summary>
			/// This is the inverse of ConvertVisualPositionToMlbPosition scaled to the 614 by 523
			/// canvas, so x is relativeX * 614 and y is relativeY * 523. For baseball, mx 0 gives x
			/// 307, my 426.12 gives y 0 and my -30 gives y 523. The result is not clamped.
			/// </summary>
			public static void FromSportToCanvasCoordinates(bool isBaseball, double mx, double my, out double x, out double y)
			{
				x = (CanvasWidth * (TotalWidth(isBaseball) / 2 + mx)) / TotalWidth(isBaseball);
				y = (CanvasHeight * ((TotalHeight(isBaseball) - YLoggedOffset(isBaseball)) - my)) / TotalHeight(isBaseball);

				x = Round(x);
				y = Round(y);
			}
		}
		#endregion
	}
}
