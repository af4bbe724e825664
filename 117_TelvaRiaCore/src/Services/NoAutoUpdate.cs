/*
 * Reports auto-update as unsupported and throws if a check is requested.
 */
using TelvaRia.Core.Services;

namespace TelvaRia.Core.Services;

public class NoAutoUpdate : IAutoUpdateService {
	public void CheckForUpdates(bool onBackground) {
		throw new System.NotSupportedException();
	}

	public bool SupportAutoUpdate => false;
}
