/*
 * Holds copied clip states: store them with SetClips, read them back as a read-only list, and
 * check HasClips.
 */
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IClipRowsClipboard
    {
        bool HasClips { get; }
        IReadOnlyList<CustomerClipState> Clips { get; }
        
        void SetClips(IEnumerable<CustomerClipState> clips);
    }
}
