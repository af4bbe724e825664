using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Editor.Services;

/// <summary>
/// Returns the video and the audio ingestion sources as two separate sequences in one call.
/// </summary>
public interface IIngestionSourcesFactory
{
    Task<(IEnumerable<IngestionSource> video, IEnumerable<IngestionSource> audio)> GetAllAsync();
}
