/*
 * Lists the kinds of link click: None, Video and Rank, with None as the zero default.
 */
namespace TelvaRia.Core.Telemetry;

public enum LinkClickedType
{
    None,
    Video,
    Rank
}
