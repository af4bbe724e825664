/*
 * Lists shot selection modes All, Zoom and Selected; All is the zero default.
 */
namespace TelvaRia.Core.ViewModels.HeatMap
{
    public enum MGShotSelectionType
    {
        All,
        Zoom,
        Selected
    }
}
