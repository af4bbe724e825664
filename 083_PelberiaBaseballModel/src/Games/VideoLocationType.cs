/*
 * Names where a video is stored; numbering starts at 1, so a default of 0 matches no member.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum VideoLocationType
    {
        Local = 1,
        Remote,
        Pelberia,
        Mlbam
    }
}
