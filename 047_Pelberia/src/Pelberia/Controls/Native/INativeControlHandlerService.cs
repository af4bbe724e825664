using System;
using Avalonia.Controls;

namespace Pelberia.Controls.Native
{
	/// <summary>
	/// Finds the native control handler registered for a presenter's token.
	/// </summary>
	public interface INativeControlHandlerService
	{
		object CreateToken(Type nativeControlType, object? controlToken);

		INativeControlHandler FindHandler(Window mainWindow, NativeControlPresenter control, object? token);

		void RegisterHandler(object token, Func<Window, NativeControlPresenter, object?, INativeControlHandler> factory);
	}
}
