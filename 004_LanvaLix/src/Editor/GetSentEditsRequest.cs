/*
 * Optional paging over the edits sent from one origin edit.
 */
namespace LanvaLix.Editor
{
    public sealed class GetSentEditsRequest
    {
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public string OriginEditId { get; set; }
    }
}
