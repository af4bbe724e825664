using System.Collections.Generic;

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
    }
}
