/*
 * Puts the editor's UI-thread dispatcher behind IDispatcher, adding no members.
 */
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.App.Services
{
    internal class WindowsDispatcher : EditorUIThreadDispatcher, Pelberia.Editor.Services.Interfaces.IDispatcher
    {
    }
}
