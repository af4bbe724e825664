using System;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;

namespace Pelberia.Baseball.VideoPlayer.Avalonia;

/// <summary>
/// The multi-angle player's stopwatch: its label, the buttons that set the in and out points at the
/// current position, and the time between the two points.
/// </summary>
public class StopwatchControl : UserControl
{
    private readonly TextBlock _label = new() { VerticalAlignment = VerticalAlignment.Center };
    private readonly Button _inButton = new();
    private readonly Button _outButton = new();
    private readonly TextBlock _duration = new() { VerticalAlignment = VerticalAlignment.Center };
    private MultiAnglesVideoPlayerBase? _player;

    public StopwatchControl()
    {
        Content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5,
            Children = { _label, _inButton, _outButton, _duration }
        };
    }

    public void Init(AnglePlayersState state)
    {
        UpdateLocalize(state);
        IsVisible = true;
    }

    /// <summary>
    /// Shows the texts in the current language; the first call also ties the control to the
    /// state's player.
    /// </summary>
    public void UpdateLocalize(AnglePlayersState state)
    {
        if (_player is null && state.ParentPlayer is { } player)
        {
            _player = player;
            _inButton.Command = player.SetInPointStopwatchCommand;
            _outButton.Command = player.SetOutPointStopwatchCommand;
            _duration.Bind(TextBlock.TextProperty, new Binding(nameof(MultiAnglesVideoPlayerBase.StopwatchVideoDuration))
            {
                Source = player,
                StringFormat = @"{0:mm\:ss\.ff}"
            });
        }

        _label.Text = state.VideoPlayerStopwatchText;
        _inButton.Content = LocalizedStrings.VideoPlayerIn;
        _outButton.Content = LocalizedStrings.VideoPlayerOut;
    }

    public void Hide() => IsVisible = false;
}
