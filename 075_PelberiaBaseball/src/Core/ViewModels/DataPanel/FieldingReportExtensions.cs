using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel;

/// <summary>
/// Order of the ball-in-play quality rows under a fielding row: hardest hit first, rows without a
/// quality last.
/// </summary>
internal static class FieldingReportExtensions
{
    internal static int GetBipQualitySortOrder(this FieldingRowGeneral.BIPQuality quality) => quality switch
    {
        FieldingRowGeneral.BIPQuality.VeryHard => 0,
        FieldingRowGeneral.BIPQuality.Hard => 1,
        FieldingRowGeneral.BIPQuality.Medium => 2,
        FieldingRowGeneral.BIPQuality.Soft => 3,
        FieldingRowGeneral.BIPQuality.VerySoft => 4,
        _ => 5,
    };
}
