namespace Pelberia.Baseball.Data.Provider.Local
{
    /// <summary>
    /// Kind of a video import's source as stored in VideoImport.StreamType: 0 is an imported file,
    /// a positive value marks a stream.
    /// </summary>
    internal enum StreamType
    {
        FileImport = 0,
    }
}
