/*
 * Provides an inert live-preview control: both commands are null, every flag is false and Dispose
 * does nothing, so the class holds no state or subscriptions.
 */
using System;
using Pelberia.Editor.Mvvm;

namespace Pelberia.Editor.ViewModel.Media;

public class NoLivePreviewControlViewModel : ILivePreviewControlViewModel, IDisposable {
  public IDelegateCommand? JumpToLivePreviewCommand => null;
  public IDelegateCommand? ToggleLivePreviewWindowCommand => null;
  public bool CanToggleLivePreviewWindow => false;

  public bool IsLivePreviewVisible => false;
  public bool IsLivePreviewAvailable => false;
  public bool IsLivePreviewWindowActive => false;
  public bool IsJumpToLiveVisible => false;

  public void Dispose() { }
}
