/*
 * Decides whether an element still belongs to a text-editing session. It does if it or a logical
 * parent has the TextEditingChrome class, if it lies visually under a registered interop panel, or
 * if it sits in a popup whose placement target qualifies. Failing those, it still counts when the
 * pointer is over any registered panel. Panels are held by weak references in one static list, and
 * dead entries are purged on each registration.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;

namespace Pelberia.Client.Controls.Avalonia.Interop;

public static class TextEditingChromeFocus
{
	private const string ChromeClass = "TextEditingChrome";

	private static readonly List<WeakReference<Panel>> NativeInteropPanels = [];

	public static void RegisterNativeInteropPanel(Panel? panel)
	{
		if (panel is null) { return; }

		Cleanup();

		// A panel that is already registered and still alive is not added again.
		if (NativeInteropPanels.All(reference => !reference.TryGetTarget(out Panel? existingPanel) || existingPanel != panel))
		{
			NativeInteropPanels.Add(new WeakReference<Panel>(panel));
		}
	}

	public static bool IsWithinScope(IInputElement? element)
	{
		if (element is Control control && IsWithinRegisteredScope(control))
		{
			return true;
		}

		if (element is Visual visual)
		{
			if (IsWithinNativeInteropPanel(visual)) { return true; }
			if (IsWithinPopupOwnedByScope(visual)) { return true; }
		}

		// Reached for null or unmatched elements. A pointer over any live registered panel still
		// counts as in scope.
		return IsPointerWithinScope();
	}

	private static bool IsWithinRegisteredScope(Control control)
	{
		if (ContainsChromeClass(control)) { return true; }
		if (IsWithinNativeInteropPanel(control)) { return true; }
		return IsWithinPopupOwnedByScope(control);
	}

	private static bool IsWithinNativeInteropPanel(Visual visual)
	{
		foreach (WeakReference<Panel> reference in NativeInteropPanels)
		{
			if (!reference.TryGetTarget(out Panel? panel)) { continue; }
			if (panel.IsVisualAncestorOf(visual)) { return true; }
		}

		return false;
	}

	private static bool IsWithinPopupOwnedByScope(Visual visual)
	{
		foreach (Popup popup in visual.GetLogicalAncestors().OfType<Popup>())
		{
			Control? target = popup.PlacementTarget;
			// The placement target goes through the same checks, so a popup anchored in another
			// qualifying popup also counts.
			if (target is not null && IsWithinRegisteredScope(target)) { return true; }
		}

		return false;
	}

	private static bool IsPointerWithinScope()
	{
		foreach (WeakReference<Panel> reference in NativeInteropPanels)
		{
			if (reference.TryGetTarget(out Panel? panel) && panel.IsPointerOver) { return true; }
		}

		return false;
	}

	private static bool ContainsChromeClass(Control control)
	{
		// Walks the logical Parent chain, not the visual tree.
		for (Control? current = control; current is not null; current = current.Parent as Control)
		{
			if (current.Classes.Contains(ChromeClass)) { return true; }
		}

		return false;
	}

	private static void Cleanup()
	{
		NativeInteropPanels.RemoveAll(reference => !reference.TryGetTarget(out _));
	}
}
