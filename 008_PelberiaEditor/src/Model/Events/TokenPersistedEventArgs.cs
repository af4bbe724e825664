/*
 * Empty payload; the event carries no data beyond its occurrence.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class TokenPersistedEventArgs : EventArgs
{
}
