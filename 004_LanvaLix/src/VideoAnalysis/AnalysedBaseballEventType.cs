/*
 * Analysed event kinds: Pitch at 0 is the default, Pickoff is 1.
 */
namespace LanvaLix.VideoAnalysis
{
    public enum AnalysedBaseballEventType
    {
        Pitch = 0,
        Pickoff = 1
    }
}
