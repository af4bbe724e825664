/*
 * Plays a live preview from a URL in the player supplied by its view. The URL given to the
 * constructor is stored without opening anything; it is opened in OnLoaded, and every later
 * PreviewUrl assignment reopens it, even when the value is unchanged. Turning live preview off
 * closes the player.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Media;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.Model;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class UrlLivePreviewPlayerDialogViewModel : LivePreviewPlayerDialogViewModel
{
  private string _previewUrl;

  public override WindowPersistenceMode PersistenceMode => WindowPersistenceMode.PositionAndSizeAndScale;
  public UrlLivePreviewPlayerDialogViewModel(string previewUrl, InfrastructureBroker infrastructureBroker, AppBroker appBroker, ContextBroker contextBroker, LayoutOptionsViewModel layoutOptions) : base(infrastructureBroker, appBroker, contextBroker, layoutOptions)
  {
    // Setting the field skips OpenUrlInPlayer, which would return early anyway while Player is
    // still null.
    _previewUrl = previewUrl;
  }

  public string PreviewUrl
  {
    get => _previewUrl;
    set
    {
      _previewUrl = value;
      OpenUrlInPlayer(value);
    }
  }
  public override bool IsLivePreviewEnabled
  {
    get => _isLivePreviewEnabled;
    set
    {
      base.IsLivePreviewEnabled = value;
      if (!value)
      {
        // The close task is discarded, so the setter returns before the player has finished
        // closing.
        _ = Player?.Close();
      }
    }
  }
  public override void OnLoaded()
  {
    base.OnLoaded();
    OpenUrlInPlayer(PreviewUrl);
  }

  private void OpenUrlInPlayer(string previewUrl)
  {
    // Without a player the URL is only kept; OnLoaded or a later PreviewUrl assignment opens it.
    if (Player is null)
    {
      return;
    }
    var playlistItem = new UriPlaylistItem()
    {
      Uri = previewUrl,
      AutoPlay = true,
      LoadAudio = true,
      StartWithLivePreview = true,
    };
    Player.Open(playlistItem, CancellationToken.None);
  }


}
