/*
 * One uploaded file for encoding: game, upload file and job ids, file name, unsigned size,
 * destination and league.
 */
namespace LanvaLix.Encode
{
    public class EncodeUploadFile
    {
        public uint GameId { get; set; }
        public uint UploadFileId { get; set; }
        public uint UploadJobId { get; set; }
        public string FileName { get; set; }
        public ulong FileSize { get; set; }
        public string Destination { get; set; }
        public string League { get; set; }
    }
}
