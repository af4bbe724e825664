/*
 * Window operations: activation, minimum size, entering full-screen mode through a returned
 * IDisposable, and saving or restoring window state.
 */
using System;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.Core.Services;

public interface IAppWindowService {
   void Activate();
   void ChangeMinWindowSize(double newMinWidth, double newMinHeight);
   IDisposable EnterFullScreenMode(object window);
   void RestoreWindowState(IWindowWrapper windowWrapper, bool forceDefaultSize = false);
   void SaveWindowState(IWindowWrapper windowWrapper);
}
