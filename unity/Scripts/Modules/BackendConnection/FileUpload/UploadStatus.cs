namespace Modules.BackendConnection.FileUpload
{
    /// <summary>
    /// The stage of a file upload: sent to the backend, then processed by it, then published.
    /// </summary>
    public enum UploadStatus
    {
        Uploading,
        Processing,
        Publishing,
    }
}
