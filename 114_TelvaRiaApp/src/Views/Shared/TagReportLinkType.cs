/*
 * The link kinds a tag report entry can carry, with None meaning no link.
 */
namespace TelvaRia.App.Views.Shared;

public enum TagReportLinkType
{
    None,
    Video,
    Leaderboard
}
