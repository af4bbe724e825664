using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform;

namespace Pelberia.Controls.Native
{
	/// <summary>
	/// Creates, resizes, shows or hides, and destroys the native control behind a
	/// NativeControlPresenter, held as TNative.
	/// </summary>
	public interface INativeControlHandler<TControl, TNative> : INativeControlHandler
		where TControl : NativeControlPresenter
	{
		TNative CreateNative(Window mainWindow, NativeControlPresenter control);
		void DestroyNative(TNative nativeControl);
		void ResizeNative(TNative nativeControl, Rect bounds);
		void SetVisibilityNative(TNative nativeControl, bool isvisible);
	}
}
