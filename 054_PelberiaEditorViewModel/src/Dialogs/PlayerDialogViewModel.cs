/*
 * Backs the media player window, whose closing and activation depend on where the placement
 * service says the player is. An activation event, delivered on a background thread, asks the view
 * to bring the window forward through RequestActivate, but only while the player is undocked.
 * Pinning is mapped to the layout options' player flag, and both subscriptions are ended through
 * Disposables.
 */
using System;
using System.Reactive.Disposables;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Client.Skia.Services;
using ReactiveUI;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class PlayerDialogViewModel : WindowViewModel
{
  private readonly IMediaPlayerPlacementService _playerPlacementService;

  public PlayerDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IMediaPlayerPlacementService playerPlacementService, LayoutOptionsViewModel layoutOptions) : base(infrastructureBroker, appBroker)
  {
    _playerPlacementService = playerPlacementService;

    Disposables.Add(infrastructureBroker.EventManager.GetEvent<ActivatePlayerDialogEvent>().Subscribe(obj =>
    {
      if (!_playerPlacementService.Position.IsDocked)
      {
        // If RequestActivate is unset the event is ignored; when set, the callback runs on the
        // background thread the subscription names.
        RequestActivate?.Invoke();
      }
    }, ThreadOption.BackgroundThread));
    layoutOptions
      .MapIsPinnedTo(this, x => x.IsPlayerPinned)
      .DisposeWith(Disposables);

  }
  public override string Title => "Media Player";
  public override bool IsTitleVisible => false;

  public override WindowPersistenceMode PersistenceMode => WindowPersistenceMode.PositionAndSizeAndScale;

  public Action RequestActivate { get; set; }

  /// <summary>
  /// Closing is allowed in standard view mode, and in any other mode only while the player is
  /// docked.
  /// </summary>
  protected override bool CanClose() => _playerPlacementService.ViewMode == AppViewMode.Standard || _playerPlacementService.Position.IsDocked;

  public override async Task<bool> GetClosingTask()
  {
    var canClose = CanClose();
    if (canClose)
    {
      // The base closing check runs only when this one allows closing, so a refusal here skips it
      // entirely.
      canClose = await base.GetClosingTask();
    }
    return canClose;
  }
  public override bool Execute(ActionKeys action, HotKey key)
  {
    if (action == ActionKeys.AddFiles)
    {
      // Returning false reports the AddFiles action as not handled instead of passing it to the
      // base.
      return false; // Ignore add files when player is open
    }
    return base.Execute(action, key);
  }
}
