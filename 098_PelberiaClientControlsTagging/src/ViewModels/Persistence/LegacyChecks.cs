/*
 * Reports whether a clip has any nonzero lead or lag time.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

internal static class LegacyChecks
{
    public static bool IsAutoClip(int leadTime, int lagTime)
    {
        return lagTime != 0 || leadTime != 0;
    }
}
