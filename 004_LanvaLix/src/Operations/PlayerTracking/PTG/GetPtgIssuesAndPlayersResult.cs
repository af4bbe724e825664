/*
 * Bundles chance issues, player metadata, logging assets, both team references and the game date
 * into one result.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations.PlayerTracking.PTG;

public class GetPtgIssuesAndPlayersResult
{
    public List<PtgChanceIssue> Issues { get; set; }
    
    public List<PlayerMetadata> Players { get; set; }

    /// <summary>
    /// Information about the logging asset.
    /// </summary>
    public List<PtgAssetMetadata> Assets { get; set; }
    
    public TeamRef HomeTeam { get; set; }
    
    public TeamRef AwayTeam { get; set; }
    
    /// <summary>
    /// This is not nullable, so it holds DateTime.MinValue until set.
    /// </summary>
    public System.DateTime GameDate { get; set; }
}
