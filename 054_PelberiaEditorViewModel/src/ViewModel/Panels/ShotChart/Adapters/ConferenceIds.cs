/*
 * Holds one conference identifier as an internal compile-time string constant.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters
{
    internal static class ConferenceIds
    {
        public const string NCAADivisionI = "54457dce300969b132fcfb4a";
    }
}
