namespace LanvaLix.Operations
{
    /// <summary>
    /// Whom a job is assigned to, when jobs are listed by assignee.
    /// </summary>
    public enum JobAssigneeType
    {
        User
    }
}
