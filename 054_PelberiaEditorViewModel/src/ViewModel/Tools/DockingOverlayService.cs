/*
 * Tracks a pointer press on a panel and decides when it turns into a drag. It publishes the
 * pointer position, the release point and the docking placements that an overlay can show. A press
 * records the point and the panel and publishes the placements on offer. Movement of more than 5
 * pixels on either axis starts a drag, and release or capture loss ends it. NotifyDockAt docks the
 * pressed panel at the chosen placement, once per press.
 */
using Avalonia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.ViewModel.Tools;

public class DockingOverlayService
{
  private readonly IPaneService _paneService;
  private readonly ActivePanelManager _activePanelManager;
  /// <summary>
  /// Set on press and cleared when a drag starts or the press ends, so it is non-null only while a
  /// press is still waiting to cross the drag threshold.
  /// </summary>
  private PixelPoint? _lastPressed;
  private PanelBaseViewModel _lastPressedPanel;
  private bool _isDragging;

  public IObservable<PixelPoint?> PointerPositionObservable => _pointerPositionSubject.AsObservable();
  public IObservable<PixelPoint> PointerReleasedObservable => _pointerReleasedSubject.AsObservable();
  public IObservable<PanelPlacement[]> PlacementsAvailableObservable => _placementsAvailableSubject.AsObservable();

  private readonly List<PanelPlacement> _panelPlacements =
  [
    PanelPlacement.Left,
    PanelPlacement.Right,
    PanelPlacement.Top,
    PanelPlacement.Bottom,
    PanelPlacement.MainDocument
  ];

  private readonly BehaviorSubject<PixelPoint?> _pointerPositionSubject = new(null);
  private readonly Subject<PixelPoint> _pointerReleasedSubject = new();

  /// <summary>
  /// Starts with null, so subscribers receive null until the first press publishes placements.
  /// </summary>
  private readonly BehaviorSubject<PanelPlacement[]> _placementsAvailableSubject = new(null);

  public DockingOverlayService(IPaneService paneService, ActivePanelManager activePanelManager)
  {
    _paneService = paneService;
    _activePanelManager = activePanelManager;
  }

  public void NotifyPointerPressed(PanelBaseViewModel panel, PixelPoint position)
  {
    _lastPressed = position;
    _lastPressedPanel = panel;

    // For a panel tied to an edit, only placements where the manager reports no opening or active
    // edit for that EditId are offered.
    if (panel is DynamicPaneViewModel editPanel && editPanel.EditId != null)
    {
      var masksToShow =
        _panelPlacements
          .Where(panelPlacement => !_activePanelManager.HasOpeningOrActiveEdit(editPanel.EditId, panelPlacement))
          .ToArray();

      _placementsAvailableSubject.OnNext(masksToShow);
      return;
    }

    // Any other panel is offered every placement except its own. For example, a Left panel gets
    // Right, Top, Bottom and MainDocument.
    var availablePlacements = _panelPlacements
      .Except([panel.Placement])
      .ToArray();

    _placementsAvailableSubject.OnNext(availablePlacements);
  }

  public void NotifyPointerReleased(PixelPoint position)
  {
    if (_isDragging)
    {
      // A null position marks the end of the drag for position subscribers. The release point is
      // published only when a drag actually happened.
      _pointerPositionSubject.OnNext(null);
      _pointerReleasedSubject.OnNext(position);
    }
    // _lastPressedPanel is kept here, so NotifyDockAt can still dock after release. Capture loss
    // clears it instead.
    _lastPressed = null;
    _isDragging = false;
  }

  public void NotifyDockAt(PanelPlacement placement)
  {
    if(_lastPressedPanel != null)
    {
      _paneService.Dock(_lastPressedPanel.PanelId.ToString(), placement);
      _lastPressedPanel = null;
    }
  }


  public void NotifyCaptureLost()
  {
    if (_isDragging)
    {
      _pointerPositionSubject.OnNext(null);
    }
    _lastPressed = null;
    _lastPressedPanel = null;
    _isDragging = false;
  }

  public bool NotifyPointerMoved(PixelPoint position)
  {
    if (_lastPressed is not null)
    {
      // Either axis alone can start the drag. For example, a press at (100,100) and a move to
      // (104,106) give a Y gap of 6, which is more than 5, so dragging begins.
      if (Math.Abs(_lastPressed.Value.X - position.X) > 5 || Math.Abs(_lastPressed.Value.Y - position.Y) > 5)
      {
        _isDragging = true;
        // Clearing the press point stops the threshold check, and _isDragging stays true until
        // release or capture loss.
        _lastPressed = null;
      }
    }

    if (_isDragging)
    {
      _pointerPositionSubject.OnNext(position);
    }

    // The result tells the caller whether a drag is in progress after this move.
    return _isDragging;
  }
}
