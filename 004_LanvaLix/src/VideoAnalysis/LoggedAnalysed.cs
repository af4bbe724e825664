/*
 * Whether data was logged, 0, or analysed, 1; Logged is the default.
 */
namespace LanvaLix.VideoAnalysis
{
    public enum LoggedAnalysed
    {
        Logged = 0,
        Analysed = 1,

    }
}
