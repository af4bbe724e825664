namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>The memory content will take once loaded, as its metadata records it.</summary>
    public static class MemoryEstimates
    {
        /// <summary>An image's texture: its pixels times the bytes each takes (4 for RGBA).</summary>
        public static long CalculateImageEstimate(int width, int height, int bytesPerPixel = 4)
        {
            return (long)width * height * bytesPerPixel;
        }
    }
}
