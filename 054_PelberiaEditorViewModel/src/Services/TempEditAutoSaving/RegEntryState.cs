/*
 * Names the life stages of a registry entry: saving, registered, unregistering and final.
 */
using System.Collections.Concurrent;

namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving
{
    enum RegEntryState
    {
        Saving,
        Registered,
        Unregistering,
        Final,
    }
}
