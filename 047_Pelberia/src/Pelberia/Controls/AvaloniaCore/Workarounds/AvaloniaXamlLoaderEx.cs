/*
 * Obsolete wrapper whose Load passes the object straight to AvaloniaXamlLoader.Load.
 */
using System;
using Avalonia.Markup.Xaml;

namespace Pelberia.Controls.AvaloniaCore.Workarounds
{
	[Obsolete("use AvaloniaXamlLoader")]
	public class AvaloniaXamlLoaderEx
	{
		public static void Load(object obj)
		{
			AvaloniaXamlLoader.Load(obj);
		}
	}
}
