/*
 * Obsolete, empty subclass of Border that adds nothing of its own.
 */
using System;

namespace Avalonia.Controls
{
    [Obsolete("use regular Border")]
    public class BorderEx : Border
    {
    }
}
