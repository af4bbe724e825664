/*
 * Carries an optional title, comments and duration for an auto-title group.
 */
namespace Pelberia.Editor.ViewModel.Panels
{
    public class AutoTitleGroupInfo
    {
        public string? Title { get; set; }

        public string? Comments { get; set; }

        public ulong? Duration { get; set; }
    }
}
