/*
 * Read-only query for edit ids, filtered by an optional edit type, a sport id and a user id, all
 * set only through the constructor.
 */
namespace LanvaLix.Editor
{
    public sealed class EditIdsRequest
    {
        public EditIdsRequest(EditType? type, string sportId, string userId)
        {
            Type = type;
            SportId = sportId;
            UserId = userId;
        }

        public EditType? Type { get; }
        public string SportId { get; }
        public string UserId { get; }
    }
}
