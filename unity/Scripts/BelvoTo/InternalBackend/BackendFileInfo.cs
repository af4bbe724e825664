using System.Collections.Generic;
using System.IO;
using BelvoTo.ContentSystem.Tags;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// A file in the workspace's storage (a space, a procedure, a model...) as the backend lists
    /// it.
    /// </summary>
    public class BackendFileInfo
    {
        public string id;
        public string fileName;
        public string originalFileName;
        public string fileExtension;
        public long fileSize;
        public string lastModified;
        public string lastModifiedWithTime;
        public string md5;
        public List<string> tags = new List<string>();
        public string workspaceIdentifier;
        public bool sharedReadOnlyFile;
        public CustomMetaData MetaData;
        /// <summary>
        /// Data the file carries besides its content (e.g. an IoT dashboard's devices), as JSON.
        /// </summary>
        public string Payload;

        /// <summary>The ids of the workspace files a space shows (its procedure, models…).</summary>
        public List<string> FileReferences;

        /// <summary>A file shared from another workspace, which this one can read but not change.</summary>
        public bool IsSharedReadOnly => sharedReadOnlyFile;

        /// <summary>When the file was last changed, as a list shows it (e.g. "2025-03-14 09:30"), in local time.</summary>
        public string lastModifiedFormatted =>
            System.DateTime.TryParse(lastModifiedWithTime ?? lastModified, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var date)
                ? date.ToLocalTime().ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture)
                : lastModified;

        /// <summary>
        /// The title the user gave the file, else its original name without the extension.
        /// </summary>
        public string GetDisplayTitle()
        {
            if (!string.IsNullOrEmpty(MetaData?.Title))
            {
                return MetaData.Title;
            }
            return string.IsNullOrEmpty(originalFileName) ? fileName : Path.GetFileNameWithoutExtension(originalFileName);
        }
    }
}
