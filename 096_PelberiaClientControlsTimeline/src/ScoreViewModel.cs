/*
 * Timebar item holding the home and away scores at one position, raising change notifications for
 * both.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;

namespace Pelberia.Client.Controls.Timeline;

public class ScoreViewModel : BaseTimebarItemViewModel
{
    private uint _homeScore;
    private uint _awayScore;
    
    /// <summary>
    /// The initial values go through the property setters rather than the fields.
    /// </summary>
    public ScoreViewModel(double position, uint homeScore, uint awayScore) : base(position)
    {
        HomeScore = homeScore;
        AwayScore = awayScore;
    }

    public uint HomeScore
    {
        get { return _homeScore; }
        set { this.RaiseAndSetIfChanged(ref _homeScore, value); }
    }

    public uint AwayScore
    {
        get { return _awayScore; }
        set { this.RaiseAndSetIfChanged(ref _awayScore, value); }
    }
}
