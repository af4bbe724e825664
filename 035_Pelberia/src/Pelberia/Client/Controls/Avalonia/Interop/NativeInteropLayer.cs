/*
 * Adds native controls to a panel and removes them, tracking providers in a set so each is added
 * at most once and only removed if it was registered. The panel is also registered with
 * TextEditingChromeFocus.
 */
using Avalonia.Controls;
using Serilog;
using Pelberia.Client.Skia.Interop;

namespace Pelberia.Client.Controls.Avalonia.Interop;

internal class NativeInteropLayer : INativeInteropLayer
{
	private readonly HashSet<INativeControlProvider> _children = [];
	private Panel Panel { get; }

	public NativeInteropLayer(Panel panel)
	{
		Panel = panel;

		TextEditingChromeFocus.RegisterNativeInteropPanel(panel);
	}

	public void RegisterControl(INativeControlProvider control)
	{
		if (_children.Contains(control)) { return; }
		_children.Add(control);
		// Adds whatever GetControl returns, cast to Control.
		Panel.Children.Add(control.GetControl() as Control);
	}

	public void UnregisterControl(INativeControlProvider control)
	{
		if (!_children.Contains(control)) { return; }
		_children.Remove(control);
		Panel.Children.Remove(control.GetControl() as Control);
	}
}
