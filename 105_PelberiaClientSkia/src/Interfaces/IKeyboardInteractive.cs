/*
 * Keyboard contract where KeyDown and WillHandleKey each take a hotkey and answer with a bool.
 */
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Skia.Interfaces;
public interface IKeyboardInteractive
{
    bool KeyDown(HotKey key);
    bool WillHandleKey(HotKey hotkey);
}
