using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Editor.Services;

/// <summary>
/// Returns local ingestion sources and library sources as two separate sequences in one call.
/// </summary>
public interface IIngestionSourcesFactory
{
    Task<(IEnumerable<IngestionSource> localItems, IEnumerable<IngestionSource> skypeProLibrary)> GetAllAsync();
}
