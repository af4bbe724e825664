/*
 * Two switches per customer that choose legacy behavior for API calls and for uploads.
 */
namespace Pelberia.Video.Express.Models
{
    public class CustomerConfig
    {
        public bool UseLegacyApi { get; set; }
        public bool UseLegacyUploads { get; set; }
    }
}
