/*
 * Declares a NativeControlPresenter subclass that adds no members and inherits all its behavior.
 */
using Avalonia.Controls;
using Avalonia.Platform;
using Pelberia.Controls;
using Pelberia.Controls.Native;

namespace Pelberia.Baseball.Controls.Native
{
    public class NativeVideoPresenter : NativeControlPresenter
    {

    }
}
