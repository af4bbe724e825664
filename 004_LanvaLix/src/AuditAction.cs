/*
 * Kinds of audited change; Insert is the default value.
 */
namespace LanvaLix
{
    public enum AuditAction
    {
        Insert,
        Upsert,
        Update,
        Delete
    }
}
