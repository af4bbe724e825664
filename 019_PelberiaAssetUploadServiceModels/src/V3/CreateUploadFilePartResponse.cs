/*
 * Returns a newly created part's fields plus its PreSignedUrl.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class CreateUploadFilePartResponse : UploadFilePart
    {
        public string PreSignedUrl { get; set; }
    }
}
