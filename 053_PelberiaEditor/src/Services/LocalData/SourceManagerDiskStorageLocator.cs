/*
 * Gives the source manager its folders, all derived from the editor storage locator's Root on
 * every read. It shares the vendor folder, capture imports and video cache with the editor's
 * locator but keeps its own app folder, SourceManager, for logs.
 */
using System.IO;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services.Interfaces;

namespace Pelberia.Editor.Services.LocalData
{
    public class SourceManagerDiskStorageLocator : ISourceManagerStorageLocator
    {
        private readonly IStorageLocator _storageLocator;

        public SourceManagerDiskStorageLocator(IStorageLocator storageLocator)
        {
            _storageLocator = storageLocator;
        }

        /// <summary>
        /// Root is not stored here, so it always matches the wrapped locator's.
        /// </summary>
        public string Root => _storageLocator.Root;

        public string VendorRoot => GetVendorRoot();

        public string AppRoot => GetAppRoot();

        public string Logs => GetLogs();

        public string CapturesStore => GetCapturesStore();

        public string VidSdkEncoderWorkingDirectory => GetVidSdkEncoderWorkingDirectory();

        public string GetVendorRoot()
        {
            return Path.Combine(Root, "IxtaNor");
        }

        public string GetAppRoot()
        {
            return Path.Combine(GetVendorRoot(), "SourceManager");
        }

        public string GetLogs()
        {
            return Path.Combine(GetAppRoot(), "Logs");
        }

        public string GetCapturesStore()
        {
            // The same folder as DiskStorageLocator's CaptureStore, e.g. Root "D:\Data" gives
            // "D:\Data\IxtaNor\CaptureImports".
            return Path.Combine(GetVendorRoot(), "CaptureImports");
        }

        public string GetVidSdkEncoderWorkingDirectory()
        {
            return Path.Combine(GetVendorRoot(), "VidSdkEncoder");
        }

        public string GetVideoCache()
        {
            return Path.Combine(GetVendorRoot(), "VideoCache");
        }
    }
}
