using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.ContentSystem.DataManagement.Memory;
using BelvoTo.InternalBackend;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// Keeps track of what the open space's content takes: the memory each loading viewer reserves
    /// until it is loaded or gone, and the listings of the space's files.
    /// </summary>
    public class ContentSpaceLoader
    {
        private readonly Dictionary<object, long> _reserved = new Dictionary<object, long>();

        public long ReservedMemory => _reserved.Values.Sum();

        /// <summary>Reserves memory for a loader; false when it would not fit in what is left.</summary>
        public bool ReserveMemory(object owner, long bytes)
        {
            if (bytes > MemoryManager.MemoryReader.AvailableForAllocation() - ReservedMemory)
            {
                return false;
            }
            _reserved[owner] = bytes;
            return true;
        }

        public void ReleaseReservedMemory(object owner)
        {
            _reserved.Remove(owner);
        }

        internal void ReleaseAll()
        {
            _reserved.Clear();
        }

        /// <summary>
        /// Reads the listings of the space's files (its environment, and what its viewers show) again,
        /// so the space is saved with their newest state. Calls back when done, or with the first error.
        /// </summary>
        public async void RefreshContentSpaceFileInfo(ContentSpaceSetup setup, Action onDone, Action<SynergyHttpError> onError)
        {
            var storage = ContentSpaceManager.SafeInstance?.StorageManager;
            if (storage == null || setup == null)
            {
                onError?.Invoke(new SynergyHttpError(InternalBackend.Analytics.SynergyErrorStatus.Error, "No space to refresh"));
                return;
            }
            if (setup.Environment != null)
            {
                setup.Environment = (await storage.GetNewestFileInfoAsync(setup.Environment.id)).Item1 ?? setup.Environment;
            }
            foreach (var contentSetup in setup.Viewers.SelectMany(viewer => viewer.ContentSetups).Where(c => c.File?.id != null).ToList())
            {
                var (latest, error) = await storage.GetNewestFileInfoAsync(contentSetup.File.id);
                if (latest == null)
                {
                    onError?.Invoke(error ?? new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"{contentSetup.GetDisplayTitle()} is no longer in the workspace"));
                    return;
                }
                contentSetup.File = latest;
            }
            onDone?.Invoke();
        }
    }
}
