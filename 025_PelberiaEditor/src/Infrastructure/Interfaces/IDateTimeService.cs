/*
 * Supplies local and UTC current time behind an injectable interface.
 */
using System;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IDateTimeService
{
    DateTime Now { get; }
    DateTime UtcNow { get; }
}
