/*
 * Holds a single tagging setting, linking to leaderboards, which is off by default and raises
 * change notifications.
 */
using ReactiveUI;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

public class TaggingSettingsViewModel : ViewModelBase
{
    private bool _linkToLeaderboards;

    public TaggingSettingsViewModel()
    {
        // False matches the field default, so this assignment raises no change notification.
        LinkToLeaderboards = false;
    }

    public bool LinkToLeaderboards
    {
        get => _linkToLeaderboards;
        set => this.RaiseAndSetIfChanged(ref _linkToLeaderboards, value);
    }
}
