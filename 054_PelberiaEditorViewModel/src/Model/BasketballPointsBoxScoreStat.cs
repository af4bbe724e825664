/*
 * Totals points for the PTS column: a non-user tag with one of three node ids is accepted, and
 * each adds one, two or three to the count.
 */
using Pelberia.Client.Reporting.Generating;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Model;

internal class BasketballPointsBoxScoreStat : ReportStat
{
    public BasketballPointsBoxScoreStat()
        : base("PTS")

    {
        CellBorderStyle |= ReportCellBorderStyle.LeftBorder;
    }

    public override bool DisplayEmptyValueInTeamRow => true;

    public override bool IncludesTag(EventTag tag)
    {
        // User tags never count, even when their node id matches.
        if (tag.IsUserTag)
        {
            return false;
        }

        var isExpectedTag = tag.NodeId switch
        {
            "5e456a24cdfb44a81c4b2c45" or // ft made
            "5e456a24cdfb44a81c4b2c3f" or // 2p made
            "5e456a24cdfb44a81c4b2c42" => // 3p made
                true,

            //Don't forget to update also the method AddTag ->
            _ => false
        };
        if (isExpectedTag)
        {
            return true;
        }
        return false;
    }

    public override void AddTag(EventTag matchingTag)
    {
        Tags.Add(matchingTag);

        // Weights here must cover the same ids IncludesTag accepts; any other id is stored but
        // adds nothing. Example: one ft, one 2p and one 3p tag give Count 6.
        switch (matchingTag.NodeId)
        {
            case "5e456a24cdfb44a81c4b2c45": // ft made
                Count += 1;
                break;
            case "5e456a24cdfb44a81c4b2c3f": // 2p made
                Count += 2;
                break;
            case "5e456a24cdfb44a81c4b2c42": // 3p made
                Count += 3;
                break;
        }
    }
}
