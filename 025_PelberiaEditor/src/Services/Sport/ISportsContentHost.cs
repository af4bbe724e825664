/*
 * Gives sports content keyed reads, a write-only indexer, and access to the clip model.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Services.Sport
{
    public interface ISportsContentHost
    {
        object GetSportsData(string key);
        object this[string key] { set; }
        CustomerClipState GetModel();
        ISportsContent SportsData { get; }
    }
}
