/*
 * Wraps a text overlay canvas view model to expose a telestrate toggle. IsTelestrateActive mirrors
 * whether the canvas's new shape type is Telestrate, and TelestrateCommand picks that tool.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

namespace Pelberia.Editor.ViewModel.ViewModel.Main;

public class TextOverlayViewModel : ReactiveObject
{
    public TextOverlayCanvasViewModelEx TextOverlayCanvasViewModelEx { get; }

    public bool IsTelestrateActive => TextOverlayCanvasViewModelEx.NewShapeType == ShapeType.Telestrate;
    public ICommand TelestrateCommand { get; }

    public TextOverlayViewModel(TextOverlayCanvasViewModelEx textOverlayCanvasViewModelEx)
    {
        TextOverlayCanvasViewModelEx = textOverlayCanvasViewModelEx;

        // IsTelestrateActive is computed, so its change is announced here whenever the canvas's
        // NewShapeType changes.
        TextOverlayCanvasViewModelEx.WhenAnyValue(x => x.NewShapeType)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(IsTelestrateActive)));

        // The command can run only while the canvas reports CanEdit as true.
        TelestrateCommand = ReactiveCommand.Create(DoTelestrate,
            TextOverlayCanvasViewModelEx.WhenAnyValue(x => x.CanEdit));
    }

    private void DoTelestrate()
    {
        TextOverlayCanvasViewModelEx.ChooseTool(ShapeType.Telestrate);
    }
}
