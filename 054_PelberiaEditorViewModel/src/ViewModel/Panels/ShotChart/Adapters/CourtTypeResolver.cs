using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;

public static class CourtTypeResolver
{
    public static ShotChartCourt? ResolveCourtType(string conferenceId, string conferenceName, string leagueId, uint seasonIid)
    {
        // The conference name is checked before the league, so this conference gets the FIBA court whatever
        // its league is. The match is exact and case sensitive.
        if (conferenceName == "Canadian Collegiate Athletic Association")
        {
            return ShotChartCourt.Chart1FibaCourt;
        }

        // The season thresholds differ per league: two are inclusive (<= 2010 and <= 2009) and one
        // is exclusive (< 2013). Keep that in mind when moving a cut-off. Leagues not listed fall
        // back to the college court.
        return leagueId switch
        {
            "54457dce300969b132fcfb34" or // NAIA
                "54457dce300969b132fcfb36" or // NCAA
                "54457dce300969b132fcfb3a" or // NJCAA
                "54457dce300969b132fcfb3b" or // NJCAAD
                "54457dce300969b132fcfb3d" or // NSCAA
                "54457dce300969b132fcfb43" or // CCAA
                "5af369329559b26e7e89b71c" => ShotChartCourt.Chart3College, // FIBA

            "54457dce300969b132fcfb37" => ShotChartCourt.Chart4HighSchool, // NFHS

            "55a494ee1e31501db4413545" or // NCAA-W
                "584d07c1d95ef3f74c79ab90" or // NCAA-W Classic
                "54457dce300969b132fcfb38" or // NCAA-W Mens
                "584d07c1d95ef3f74c79ab91" => ShotChartCourt.Chart4HighSchool,

            "54457dce300969b132fcfb41" or "54457dce300969b132fcfb39" => seasonIid <= 2010 ? ShotChartCourt.Chart0NbaCourt : ShotChartCourt.Chart1FibaCourt, // WNBA or NBA

            "54457dce300969b132fcfb3f" => seasonIid <= 2009 ? ShotChartCourt.Chart0NbaCourt : ShotChartCourt.Chart1FibaCourt, // NBAD League

            "54457dce300969b132fcfb35" => seasonIid < 2013 ? ShotChartCourt.Chart2Fiba2009Court : ShotChartCourt.Chart1FibaCourt, // Euroleague

            "544d0415300969b1320155a0" => ShotChartCourt.Chart1FibaCourt, // NBL Canada

            "5d38c643f52909811e4f375a" or // ACHA - ATLANTIC CONFERENCE
            "5cc74b677d52cb39ca8f614b" or
            "571019cc50238a164768bf93" or
            "565d4542d269224c4b149c63" or
            "54457dce300969b132fcfb40" or
            "571beef550238a1647698b10" or
            "5f5a2894f68e52f827e180d8" or
            "5727869b50238a16476a3109" or
            "5526d40e4bc1ea55eb70f4ef" or
            "5526d40e4bc1ea55eb70f4ee" or
            "552d1a944bc1ea55eb70fb62" or
            "5f88c49df68e52f827500aa2" => ShotChartCourt.Chart2Fiba2009Court, // NABC

            _ => ShotChartCourt.Chart3College,
        };
    }
}
