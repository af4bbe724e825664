
/*
 * Names the logging workflow by level of play; Unknown, value 0, is the default.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum LoggingWorkflow
    {
        Unknown,
        NonD1College,
        D1College,
        Professional,
        MLB,
        ProAdvanced,
        ProBasic
    }
}
