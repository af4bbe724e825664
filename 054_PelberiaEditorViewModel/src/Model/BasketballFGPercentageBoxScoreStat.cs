/*
 * Defines the FG% column: tags with a node id from the first array form the part, those from the
 * second the whole.
 */
namespace Pelberia.Editor.ViewModel.Model
{
    internal class BasketballFGPercentageBoxScoreStat : MultipleTagDefinitionPercentageReportStat
    {
        public BasketballFGPercentageBoxScoreStat()
            : base("FG%",
                   ["5e456a24cdfb44a81c4b2c42", "5e456a24cdfb44a81c4b2c3f"],
                   ["5e456a24cdfb44a81c4b2c3d", "5e8f0cd5a1f040cd810652ee"]
                  )
        { }
    }
}
