/*
 * Maps one entity id to the array of its file download links.
 */
namespace LanvaLix.Assets
{
    public class EntityFileDownloadLinks
    {
        public string EntityId { get; set; }

        public string[] DownloadLinks { get; set; }
    }
}
