/*
 * Network edit reference that adds a player id, a clip limit and a profile value.
 */
namespace Pelberia.Editor.Model;

public class TeamSiteReferenceBase : EditNetworkReference
{
    public string? PlayerId { get; set; }
    public int MaxClipCount { get; set; }
    public uint Profile { get; set; }
}
