/*
 * A flags enum of the schedulers that can drive synchronization; its values can be combined
 * bitwise.
 */
using System;

namespace Pelberia.Data.Composition.Configuration;

[Flags]
public enum SyncronizationSchedulers
{
	OnlineAvailability = 0,
	Periodic = 1,
}
