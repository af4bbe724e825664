/*
 * A single synchronous cleanup call for invalid conversions.
 */
namespace Pelberia.Editor.Services;

public interface IInvalidConversionsCleanupService
{
    void Cleanup();
}
