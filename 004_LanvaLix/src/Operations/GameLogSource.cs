using System.Text;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining content source game log
    /// </summary>
    public enum GameLogSource
    {
        /// <summary>
        /// Unknown is 0 and the values are explicit.
        /// </summary>
        Unknown = 0,
        WorkflowEngine = 1,
        Argos = 2,
        SACS = 3,
        Encoding = 4
    }
}
