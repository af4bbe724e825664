/*
 * Media content that raises an event each time its in or out point is set; the new value may be
 * null.
 */
using System;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface ISetNotifiableMediaContent : IMediaContent
{
    event Action<ulong?> InPointTimeSet;
    event Action<ulong?> OutPointTimeSet;
}
