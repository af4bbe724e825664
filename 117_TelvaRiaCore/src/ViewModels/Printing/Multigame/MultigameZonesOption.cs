/*
 * Picks a single zones option, Zones11, Zones16 or Zones40, or None.
 */
namespace TelvaRia.Core.ViewModels.Printing.Multigame
{
    public enum MultigameZonesOption
    {
        None,
        Zones11,
        Zones16,
        Zones40
    }
}
