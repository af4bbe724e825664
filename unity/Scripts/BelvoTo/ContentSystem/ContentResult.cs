using BelvoTo.ContentSystem.DataManagement.Memory;

namespace BelvoTo.ContentSystem
{
    /// <summary>How asking for content went: loaded, or refused for want of memory (the memory error says how much).</summary>
    public class ContentResult
    {
        public ContentResult()
        {
        }

        public ContentResult(MemoryError memoryError)
        {
            MemoryError = memoryError;
        }

        public MemoryError MemoryError { get; }

        public bool Succeeded => MemoryError == null;
    }
}
