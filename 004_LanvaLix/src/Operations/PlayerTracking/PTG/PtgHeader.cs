/*
 * Ties a game and an asset reference to a video URL, both teams and the game date.
 */
using LanvaLix.Assets;
using LanvaLix.Sport;

namespace LanvaLix.Operations.PlayerTracking.PTG;

public class PtgHeader
{
    public DocumentRef Game { get; set; }
    public AssetRef Asset { get; set; }
    public string VideoUrl { get; set; }
    public TeamRef HomeTeam { get; set; }
    public TeamRef AwayTeam { get; set; }
    public System.DateTime GameDate { get; set; }
}
