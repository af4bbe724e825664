/*
 * Carries the heat map visual, stat tables, column orders and print choices for a multigame PDF;
 * the caller fills every part through setters after construction.
 */
using Avalonia;
using Avalonia.VisualTree;
using TelvaRia.Model.Extensions;
using Pelberia.HeatMap.Model;

namespace TelvaRia.Core.ViewModels.Printing.Multigame;

public class MultigamePdfArgs : IPdfArgs
{

    public string Source => "Multigame";
    public string Summary => BuildSummary();

    public Visual HeatMap { get; set; }
    public IEnumerable<MGFGPStatInfoBase> Players { get; set; }
    public IEnumerable<MGFGPStatInfoBase> Defenders { get; set; }
    public IEnumerable<MGFGPStatInfoBase> PlayTypes { get; set; }
    public IEnumerable<MGShotStatInfo> ShotsData { get; set; }
    public IEnumerable<MGShotStatInfo> SelectedShotsData { get; set; }
    public IReadOnlyCollection<string> PlayersOrderedColumnKeys { get; set; }
    public IReadOnlyCollection<string> ShotsOrderedColumnKeys { get; set; }
    public bool PrintSelectedShots { get; set; }
    public MultigamePrintOption PrintOption { get; set; }
    
    /// <summary>
    /// Joins the names of the flags set in PrintOption with ", ", giving text such as "A, B" for
    /// two selected flags; it runs again on every Summary read.
    /// </summary>
    private string BuildSummary()
    {
        return string.Join(", ",
            PrintOption.GetSelectedFlags().Select(o => o.ToString()));
    }
}
