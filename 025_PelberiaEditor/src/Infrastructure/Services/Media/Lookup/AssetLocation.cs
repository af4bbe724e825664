/*
 * Enums for asset file status and for where an asset is: none, local or remote.
 */
namespace Pelberia.Editor.Infrastructure.Services.Media.Lookup
{
    public enum AssetFileStatus
    {
        NotExisting,
        Live,
        Final,
        Failed,
        /// <summary>
        /// Pinned to 4, the value it would get anyway after 0 to 3.
        /// </summary>
        Progress = 4
    }

    public enum AssetLocation
    {
        None,
        Local,
        Remote
    }
}
