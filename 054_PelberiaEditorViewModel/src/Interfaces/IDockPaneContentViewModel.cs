/*
 * Declares the contract for view models shown in a dock pane, covering async init, activate,
 * unload and refresh calls, placement, and playing an item by clip id.
 */
using System.ComponentModel;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.ViewModel.Interfaces;

public interface IDockPaneContentViewModel :
  IPaneDescriptor, INotifyPropertyChanged
{
    public string EditTitle { get; }
    public string EditId { get; }
    public bool IsLoading { get; }
    public PresentationViewType ViewType { get; }
    /// <summary>
    /// The flag tells the implementation whether initialization runs in the background.
    /// </summary>
    Task Init(bool isBackgroundInitialization, CancellationToken cancellation);
    Task Activate(CancellationToken cancellation);
    void Clear();
    Task Unload();
    Task Refresh();
    void TryAutoPlay();
    bool IsPartOfDefaultRecepient { get; set; }
    PanelPlacement Placement { get; set; }
    void PlayItemById(string clipId, bool autoplay);
}
