/*
 * Lists where a video is located, numbered from one with no zero member.
 */
namespace LanvaLix.Baseball.Consolidated.Source;

public enum VideoLocationType
{
    Local = 1,
    Remote = 2,
    Pelberia = 3,
    Mlbam = 4
}
