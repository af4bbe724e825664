/*
 * Completes one file part by passing its S3PartEtag.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class CompleteUploadFilePartRequest
    {
        public string S3PartEtag { get; set; }
    }
}
