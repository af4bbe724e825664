/*
 * Defines the box-score columns for one sport on top of GenericReportStatsParser. The sport is
 * identified by SportId, and ReportDataService selects the parser whose SportId equals the edit's
 * sport id. The base class gets its row stats from CreateRowStats and has its user-tag filtering
 * turned on.
 */
using Pelberia.Editor.Model;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Model.BoxScore;
using Pelberia.Client.Controls.Tagging.Hierarchy;

namespace Pelberia.Editor.ViewModel.Services.BoxScore
{
    internal class BasketballBoxScoreStatsParser : GenericReportStatsParser
    {
        /// <summary>
        /// ReportDataService compares this value by string equality with the sport id of an edit.
        /// </summary>
        public override string SportId => "570aaedc46c5d11de0f8c0bc";

        /// <summary>
        /// Turns on the base class's FilterOutUserTags option for this sport.
        /// </summary>
        protected override bool FilterOutUserTags => true;

        public BasketballBoxScoreStatsParser(ITagHierarchyRepository tagHierarchyRepository) : base(tagHierarchyRepository)
        {
        }

        /// <summary>
        /// A new array of fresh stat instances is built on each call. Stats without a CellWidth
        /// keep their default width.
        /// </summary>
        protected override ReportStat[] CreateRowStats()
        {
            // Count columns share this narrow width. The FG column is widened to 1.2f.
            const float smallCellWidth = 0.7f;
            return new ReportStat[]
            {
                new BasketballPointsBoxScoreStat { CellWidth = smallCellWidth },
                new BasketballFGBoxScoreStat { CellWidth = 1.2f },
                new BasketballFGPercentageBoxScoreStat(),
                new Basketball3PTBoxScoreStat(),
                new Basketball3FGPercentageBoxScoreStat(),
                new BasketballEFGPercentageBoxScoreStat(),
                new BasketballFTBoxScoreStat(),
                new BasketballFTPercentageBoxScoreStat(),
                new BasketballORBoxScoreStat(),
                new BasketballREBBoxScoreStat { CellWidth = smallCellWidth },
                new BasketballPFBoxScoreStat { CellWidth = smallCellWidth },
                new BasketballASTBoxScoreStat { CellWidth = smallCellWidth },
                new BasketballTOBoxScoreStat { CellWidth = smallCellWidth },
                new BasketballBLKBoxScoreStat { CellWidth = smallCellWidth },
                new BasketballSTLBoxScoreStat { CellWidth = smallCellWidth },
            };
        }
    }
}
