/*
 * Returns the created file's fields plus its PreSignedUrl; UploadFile here resolves to the V3
 * class, not the older model of the same name.
 */
namespace Pelberia.Asset.UploadService.Models.V3
{
    public class CreateUploadFileResponse : UploadFile
    {
        public string PreSignedUrl { get; set; }
    }
}
