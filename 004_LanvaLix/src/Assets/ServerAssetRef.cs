/*
 * Lightweight reference to a server that carries only its name and domain.
 */
namespace LanvaLix.Assets
{
    public class ServerAssetRef : DocumentRef
    {
        public string Name { get; set; }
        public string Domain { get; set; }
    }
}
