/*
 * Contracts for native control handlers: an untyped interface that passes native handles as
 * object, and a generic interface adding typed counterparts for a presenter type and a native
 * handle type.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;

namespace Pelberia.Controls.Native
{
	/// <summary>
	/// Creates, places and shows the platform-native control behind a <see cref="NativeControlPresenter"/>.
	/// </summary>
	public interface INativeControlHandler
	{
		object Create(Window mainWindow, NativeControlPresenter control);
		void Destroy(object nativeControl);
		void Resize(object nativeControl, Rect bounds);
		void SetVisibility(object nativeControl, bool isvisible);
	}

	public interface INativeControlHandler<TControl, TNative> : INativeControlHandler
		where TControl : NativeControlPresenter
	{
		/// <summary>
		/// Typed forms of the four untyped members, taking or returning TNative instead of object.
		/// </summary>
		TNative CreateNative(Window mainWindow, NativeControlPresenter control);
		void DestroyNative(TNative nativeControl);
		void ResizeNative(TNative nativeControl, Rect bounds);
		void SetVisibilityNative(TNative nativeControl, bool isvisible);
	}
}
