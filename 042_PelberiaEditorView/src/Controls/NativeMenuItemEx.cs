/*
 * Attached IsVisible flag for native menu items, defaulting to true, with static getter and
 * setter. The protected constructor prevents instances, so the class only serves as the property's
 * owner.
 */
using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls
{
	/// <summary>
	/// Extends the Avalonia's <see cref="NativeMenuItemBase"/> functionality.
	/// </summary>
	public class NativeMenuItemEx
	{
		protected NativeMenuItemEx() { }

		public static readonly AttachedProperty<bool> IsVisibleProperty =
			AvaloniaProperty.RegisterAttached<NativeMenuItemEx, NativeMenuItemBase, bool>("IsVisible", true);

		public static void SetIsVisible(NativeMenuItemBase o, bool isVisible)
		{
			o.SetValue(IsVisibleProperty, isVisible);
		}

		public static bool GetIsVisible(NativeMenuItemBase o)
		{
			return o.GetValue(IsVisibleProperty);
		}
	}
}
