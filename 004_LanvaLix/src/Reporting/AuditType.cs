/*
 * Audit actions numbered 1 to 4; zero names no member.
 */
namespace LanvaLix.Reporting
{
    public enum AuditType
    {
        Create = 1,
        Update = 2,
        Delete = 3,
        Execute = 4
    }
}
