using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Contains extension methods that apply to the Services namespace.
    /// </summary>
    public static class ServicesExtensions
    {
        /// <summary>
        /// Opens the operating system's file browsing UI for the user to select one or more file paths.
        /// </summary>
        /// <param name="fileSystemService">An instance of the type being extended.</param>
        /// <param name="uploadType">Type of upload.</param>
        /// <param name="filterName">Name of filter.</param>
        /// <param name="filterExtensions">list of extensions.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the file paths.</returns>
        internal static Task<string[]> OpenFiles(this IFileSystemService fileSystemService, Model.Models.UploadType uploadType, string filterName = null, List<string> filterExtensions = null)
        {
            return fileSystemService.OpenFiles(uploadType == Model.Models.UploadType.SelfServeAudio
                || uploadType == Model.Models.UploadType.FileExchangeAudio
                || uploadType == Model.Models.UploadType.HudlAudio, filterName, filterExtensions);
        }
    }
}
