using System;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem.DataManagement.Memory
{
    /// <summary>
    /// How much memory content may take on this device: the budget is a share of the device's
    /// memory, and what is used is what the app holds now.
    /// </summary>
    public static class MemoryManager
    {
        /// <summary>Share of the device's memory the content may take.</summary>
        private const double BudgetShare = 0.6;

        public static MemoryReaderImplementation MemoryReader { get; } = new MemoryReaderImplementation();

        public static long GetMemoryBudget() => MemoryReader.GetMemoryBudget();

        public static long GetTotalUsedMemory() => MemoryReader.GetTotalUsedMemory();

        /// <summary>Whether a file's content (its estimated memory) fits in what is left.</summary>
        public static bool CanSpawnSafely(BackendFileInfo fileInfo)
        {
            var needed = fileInfo?.MetaData?.MemoryUsage ?? fileInfo?.fileSize ?? 0;
            return needed <= MemoryReader.AvailableForAllocation();
        }

        public class MemoryReaderImplementation
        {
            public long GetMemoryBudget() => (long)(SystemInfo.systemMemorySize * 1024L * 1024L * BudgetShare);

            public long GetTotalUsedMemory() => GC.GetTotalMemory(false) + Environment.WorkingSet / 4;

            public long AvailableForAllocation() => Math.Max(0, GetMemoryBudget() - GetTotalUsedMemory());
        }
    }
}
