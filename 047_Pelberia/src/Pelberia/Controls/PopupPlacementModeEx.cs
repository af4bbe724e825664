/*
 * Enumerates three popup placement choices, with None as the zero value.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Controls.Generators;
using Pelberia.Controls.Generators;

namespace Pelberia.Controls
{
	public enum PopupPlacementModeEx
	{
		None,
		Center,
		TopRight
	}
}
