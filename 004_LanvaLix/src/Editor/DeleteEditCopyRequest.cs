/*
 * Names a user's copy of an origin edit for deletion.
 */
namespace LanvaLix.Editor
{
    public class DeleteEditCopyRequest
    {
        public string OriginEditId { get; set; }
        public string UserId { get; set; }
    }
}
