/*
 * Native menu item whose header is always set to "Window".
 */
using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls;

public class WindowMenuItem : NativeMenuItem
{
	public WindowMenuItem()
	{
		base.Header = "Window";
	}
}
