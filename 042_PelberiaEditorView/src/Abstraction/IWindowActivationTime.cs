/*
 * Exposes a window activation timestamp as a read-only DateTime property.
 */
using System;

namespace Pelberia.Editor.View.Abstraction;

public interface IWindowActivationTime
{
    DateTime ActivationTime { get; }
}
