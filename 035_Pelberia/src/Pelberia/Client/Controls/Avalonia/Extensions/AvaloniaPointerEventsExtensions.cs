/*
 * Maps Avalonia pointer events to the Skia layer's MouseButton, preferring left, then right, then
 * middle.
 */
using Avalonia.Input;

using SkiaSharp;

using MouseArgs = Avalonia.Input.PointerEventArgs;

namespace Pelberia.Client.Controls.Avalonia.Extensions;

public static class AvaloniaPointerEventsExtensions
{
	/// <summary>
	/// Reads the buttons currently held, so when several are held left wins over right, and right
	/// wins over middle.
	/// </summary>
	public static Pelberia.Client.Skia.Interfaces.MouseButton GetSkiaMouseButton(this MouseArgs args)
	{
		if (args.Properties.IsLeftButtonPressed)
		{
			return Pelberia.Client.Skia.Interfaces.MouseButton.Left;
		}
	
		if (args.Properties.IsRightButtonPressed)
		{
			return Pelberia.Client.Skia.Interfaces.MouseButton.Right;
		}

		if (args.Properties.IsMiddleButtonPressed)
		{
			return Pelberia.Client.Skia.Interfaces.MouseButton.Middle;
		}
	
		return Pelberia.Client.Skia.Interfaces.MouseButton.None;
	}
	
	/// <summary>
	/// On release the button is usually no longer held, so InitialPressMouseButton identifies it.
	/// The held-button flags are consulted only when it is None.
	/// </summary>
	public static Pelberia.Client.Skia.Interfaces.MouseButton GetSkiaMouseButton(this PointerReleasedEventArgs args)
	{
		if (args.InitialPressMouseButton is MouseButton.Left || (args.InitialPressMouseButton is MouseButton.None && args.Properties.IsLeftButtonPressed))
		{
			return Pelberia.Client.Skia.Interfaces.MouseButton.Left;
		}
	
		if (args.InitialPressMouseButton is MouseButton.Right || (args.InitialPressMouseButton is MouseButton.None && args.Properties.IsRightButtonPressed))
		{
			return Pelberia.Client.Skia.Interfaces.MouseButton.Right;
		}

		if (args.InitialPressMouseButton is MouseButton.Middle || (args.InitialPressMouseButton is MouseButton.None && args.Properties.IsMiddleButtonPressed))
		{
			return Pelberia.Client.Skia.Interfaces.MouseButton.Middle;
		}
	
		return Pelberia.Client.Skia.Interfaces.MouseButton.None;
	}
}
