/*
 * Lists how a pitch was executed, with Unknown as the zero default.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum PitchExecution
    {
        Unknown = 0,
        Success = 1,
        Miss = 2,
        Location = 3,
    }
}
