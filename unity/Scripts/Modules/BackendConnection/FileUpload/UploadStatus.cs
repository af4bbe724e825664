namespace Modules.BackendConnection.FileUpload
{
    /// <summary>Where an upload is: the file going up, the backend processing it, then publishing it.</summary>
    public enum UploadStatus
    {
        Uploading,
        Processing,
        Publishing,
        Done,
    }
}
