/*
 * Enumerates external data file kinds; Unknown is first, so it is the default value.
 */
namespace LanvaLix.Annotation
{
    public enum ExternalFileType
    {
        Unknown,
        TrackManV2,
        TrackManV3,
        Yakkertech,
        FlightScope,
        Charts643,
        TrackManPortable
    }
}
