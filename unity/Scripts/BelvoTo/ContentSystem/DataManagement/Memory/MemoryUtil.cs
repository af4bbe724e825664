using System;
using System.Collections.Generic;
using BelvoTo.InternalBackend.Analytics;

namespace BelvoTo.ContentSystem.DataManagement.Memory
{
    public static class MemoryUtil
    {
        /// <summary>The content that could not be loaded for want of memory, in the order it happened.</summary>
        public static List<MemoryErrorInfo> MemoryErrorInfos { get; } = new List<MemoryErrorInfo>();

        public static double ConvertBytesToMegabytes(long bytes) => bytes / 1024d / 1024d;

        /// <summary>The memory figures (MB) as analytics events carry them.</summary>
        public static Dictionary<string, object> AsDictionary()
        {
            return new Dictionary<string, object>
            {
                { "BudgetMb", ConvertBytesToMegabytes(MemoryManager.GetMemoryBudget()) },
                { "UsedMb", ConvertBytesToMegabytes(MemoryManager.GetTotalUsedMemory()) },
                { "AvailableMb", ConvertBytesToMegabytes(MemoryManager.MemoryReader.AvailableForAllocation()) },
            };
        }

        public static void LogMemoryErrorAnalytics(MemoryError error)
        {
            var info = new MemoryErrorInfo
            {
                BackendFileId = error.FileInfo?.id,
                BackendFileTitle = error.FileInfo?.originalFileName ?? error.FileInfo?.fileName,
                AllocationSize = error.AllocationSize,
                AvailableMemory = MemoryManager.MemoryReader.AvailableForAllocation(),
            };
            MemoryErrorInfos.Add(info);
            new CustomAnalyticsEvent("MemoryError", new Dictionary<string, object>
            {
                { "BackendFileId", info.BackendFileId },
                { "AllocationMb", ConvertBytesToMegabytes(info.AllocationSize) },
                { "Memory", AsDictionary() },
            });
        }
    }

    public class MemoryErrorInfo
    {
        public string BackendFileId;
        public string BackendFileTitle;
        public long AllocationSize;
        public long AvailableMemory;
    }

    /// <summary>A load refused because the content needs more memory than is left.</summary>
    public class MemoryError
    {
        public InternalBackend.BackendFileInfo FileInfo;
        public long AllocationSize;

        public MemoryError(InternalBackend.BackendFileInfo fileInfo, long allocationSize)
        {
            FileInfo = fileInfo;
            AllocationSize = allocationSize;
        }

        /// <summary>What the user is told: which content did not fit and how much it needs against what is left.</summary>
        public string Message =>
            $"Not enough memory to load {FileInfo?.GetDisplayTitle() ?? "the content"}: it needs {MemoryUtil.ConvertBytesToMegabytes(AllocationSize):F0} MB " +
            $"and {MemoryUtil.ConvertBytesToMegabytes(MemoryManager.MemoryReader.AvailableForAllocation()):F0} MB is free.";
    }
}
