/*
 * Converts speeds between miles and kilometres per hour and maps between the VelocityUnit and
 * MeasureVelocity enums. Both public conversions go through one private helper.
 */
using System;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base.Utils;

namespace Pelberia.BaseballLogger.Model.Base {
	public static class VelocityUnitExtension {
		public static double ConvertTo(this VelocityUnit velocityUnit, VelocityUnit toUnit, double velocity) =>
			ConvertVelocityUnit(velocity, velocityUnit, toUnit);

		public static int ConvertToAsInt(this VelocityUnit velocityUnit, VelocityUnit toUnit, double velocity) =>
			(int)ConvertVelocityUnit(velocity, velocityUnit, toUnit, roundToInteger: true);

		/// <summary>
		/// Any value other than KPH maps to MPH.
		/// </summary>
		public static VelocityUnit FromMeasureVelocity(this MeasureVelocity measureVelocity) => measureVelocity == MeasureVelocity.KPH ? VelocityUnit.KPH : VelocityUnit.MPH;

		public static MeasureVelocity ToMeasureVelocity(this VelocityUnit velocityUnit) => velocityUnit == VelocityUnit.KPH ? MeasureVelocity.KPH : MeasureVelocity.MPH;
		/// <summary>
		/// Returns the value unchanged when the units match; otherwise it converts from the source
		/// unit, and a source unit other than MPH or KPH throws. When asked, it rounds half away
		/// from zero, so 89.5 becomes 90 before ConvertToAsInt casts it to int.
		/// </summary>
		private static double ConvertVelocityUnit(double value, VelocityUnit valueUnit, VelocityUnit toUnit, bool roundToInteger = false) {
			var vValue = valueUnit == toUnit
				? value
				: valueUnit switch {
					VelocityUnit.MPH => UnitConverter.ConvertMphToKph(value),
					VelocityUnit.KPH => UnitConverter.ConvertKphToMph(value),
					_ => throw new NotSupportedException()
				};
			return roundToInteger ? Math.Round(vValue, MidpointRounding.AwayFromZero) : vValue;
		}
	}
}
