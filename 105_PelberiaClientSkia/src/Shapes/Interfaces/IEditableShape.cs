/*
 * Shape contract that exposes a parameterless ConfigurationChanged event.
 */
using System;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IEditableShape : IShape
{
    event Action ConfigurationChanged;
}
