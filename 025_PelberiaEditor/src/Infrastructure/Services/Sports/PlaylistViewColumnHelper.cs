/*
 * Extension methods that read a playlist column's cell value for a row and pass it through a
 * column value converter resolved from a dependency container, which defaults to the global
 * resolver.
 */
using System;
using System.Globalization;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Infrastructure.Services.Sports;

public static class PlaylistViewColumnHelper
{
	public static object? GetConvertedValue(this BasePlaylistViewColumn column, IPlaylistViewColumnContent row, bool preferAsString, IDependencyInjectionContainer container = null)
	{
		// The row supplies the source object and the column picks the raw cell value from it.
		var cellValueSource = column.GetSelectorSource(row);
		var value = column.GetValue(cellValueSource);

		var convertor = column.GetConverter(preferAsString, container);
		if (convertor is not null)
		{
			// Without a converter, the raw value is returned unchanged.
			value = convertor.Convert(value, CultureInfo.CurrentCulture);
		}

		return value;
	}

	public static IColumnValueConverter GetConverter(this BasePlaylistViewColumn column, bool preferAsString,
		IDependencyInjectionContainer container = null)
	{
		// A null container falls back to the application-wide DependencyResolver container.
		if (container == null)
		{
			container = DependencyResolver.Container;
		}

		var contractType = column.GetConverterContractType(preferAsString);
		if (contractType is not null)
		{
			// A service that does not implement IColumnValueConverter ends up as null, the same as
			// having no contract type.
			var converter = container.GetService(contractType) as IColumnValueConverter;
			if (converter is not null)
			{
				return converter;
			}
		}

		return null;
	}
}
