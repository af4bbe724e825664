/*
 * Native menu item subclass that adds nothing but an empty finalizer.
 */
using Avalonia.Controls;

namespace Pelberia.Editor.View.Tools;

public class MyNativeMenuItem : NativeMenuItem
{
    ~MyNativeMenuItem()
    {

    }
}
