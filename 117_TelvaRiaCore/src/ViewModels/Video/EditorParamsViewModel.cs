using System.Threading.Tasks;
using ReactiveUI;
using TelvaRia.Core.StateProviders;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Video;

/// <summary>
/// The options asked before the video editor opens: the playlist's title, the video quality and
/// how many clips the playlist takes. Yes gives them as the result; closing gives null.
/// </summary>
[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class EditorParamsViewModel : ModalViewModelBase<VideoEditorParams>
{
    private string _playListTitle = string.Empty;
    private bool _standardQuality = true;
    private int _maxClips = 100;

    public EditorParamsViewModel() : base("Video Editor")
    {
    }

    public string PlayListTitle
    {
        get => _playListTitle;
        set => this.RaiseAndSetIfChanged(ref _playListTitle, value);
    }

    public bool StandardQuality
    {
        get => _standardQuality;
        set => this.RaiseAndSetIfChanged(ref _standardQuality, value);
    }

    public int MaxClips
    {
        get => _maxClips;
        set => this.RaiseAndSetIfChanged(ref _maxClips, value);
    }

    protected override Task OnYes()
    {
        SetModalResult(new VideoEditorParams(PlayListTitle, StandardQuality, MaxClips));
        return Task.CompletedTask;
    }
}
