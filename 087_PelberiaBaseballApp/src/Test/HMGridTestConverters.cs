/*
 * Supplies Avalonia binding converters that pick an element out of a list by index, plus a two-way
 * converter between a Point and its string form.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Controls.Converters;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.App.Test;
public class HMGridTestConverters
{
	/// <summary>
	/// Takes the index first and an IList second; a string index that fails to parse stays 0, so
	/// ("2", list) gives list[2] and ("x", list) gives list[0].
	/// </summary>
	private static T ConvertElementOfArray<T>(IEnumerable<object> values)
	{
		object indexObj = values.ElementAt(0);
		IList objs = (IList)values.ElementAt(1);
		
		int index = 0;
		if (indexObj is int)
			index = (int)indexObj;
		else if (indexObj is string)
			int.TryParse((string)indexObj, out index);

		return (T)objs[index];
	}

	public static IMultiValueConverter BrushConverter = new FuncMultiValueConverter<object, IBrush>(values =>
	{
		return ConvertElementOfArray<IBrush>(values);
	});

	public static IMultiValueConverter RadiusConverter = new FuncMultiValueConverter<object, double>(values =>
	{
		// The element is unboxed as int, then widened to the double result.
		return ConvertElementOfArray<int>(values);
	});


	public static IMultiValueConverter ElementOfArrayMultiConverter = new FuncMultiValueConverter<object, object>(values => ConvertElementOfArray<object>(values));

	public static readonly IValueConverter PointConverter = new TwoWayFuncValueConverter<object, object>(p =>
	{
		return p.ToString();
	}, s =>
	{
		// Any text that Point.Parse rejects yields a zero Point instead of an exception.
		try
		{
			return Point.Parse(s as string);
		}
		catch
		{
			return new Point();
		}
	});
}
