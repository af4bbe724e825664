/*
 * Starts automatic update checks, or runs a single check flagged as user-initiated or not.
 */
namespace Pelberia.Baseball.Core.Services.Updates;

public interface IApplicationUpdateService
{
	void StartAutomaticChecks();
	Task CheckForUpdatesAsync(bool userInitiated, CancellationToken cancellationToken = default);
}
