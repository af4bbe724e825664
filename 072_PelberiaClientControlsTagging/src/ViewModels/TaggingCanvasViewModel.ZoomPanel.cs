using System.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

/// <summary>
/// The zoom panel over the tagging canvas (TaggingCanvas.axaml): zoom in/out by one tick, and a fit
/// button that alternates between fitting all shapes into the panel and 100%.
/// </summary>
public partial class TaggingCanvasViewModel
{
    private ICommand _zoomInCommand;
    private ICommand _zoomOutCommand;
    private ICommand _fitToPanelCommand;
    private TaggingCanvasFitMode _fitMode = TaggingCanvasFitMode.FitToPanel;

    public TaggingCanvasZoomPanel ZoomPanel { get; } = new TaggingCanvasZoomPanel();

    public ICommand ZoomInCommand => _zoomInCommand ??= ReactiveCommand.Create(this.ZoomIn);

    public ICommand ZoomOutCommand => _zoomOutCommand ??= ReactiveCommand.Create(this.ZoomOut);

    /// <summary>The mode the fit button applies on its next click.</summary>
    public TaggingCanvasFitMode FitMode
    {
        get => _fitMode;
        private set => this.RaiseAndSetIfChanged(ref _fitMode, value);
    }

    public ICommand FitToPanelCommand => _fitToPanelCommand ??= ReactiveCommand.Create(() =>
    {
        if (FitMode == TaggingCanvasFitMode.FitToPanel)
        {
            this.ZoomToFit(Shapes.ToArray());
            FitMode = TaggingCanvasFitMode.ActualSize;
        }
        else
        {
            this.ZoomTo100();
            FitMode = TaggingCanvasFitMode.FitToPanel;
        }
    });
}

public sealed class TaggingCanvasFitMode
{
    public static readonly TaggingCanvasFitMode FitToPanel = new TaggingCanvasFitMode("Fit to panel");
    public static readonly TaggingCanvasFitMode ActualSize = new TaggingCanvasFitMode("Zoom to 100%");

    private TaggingCanvasFitMode(string tooltip) => Tooltip = tooltip;

    public string Tooltip { get; }
}

/// <summary>Where the draggable zoom panel sits until the user moves it, and where the user put it.</summary>
public class TaggingCanvasZoomPanel : ReactiveObject
{
    private (double X, double Y)? _userPreferredPosition;

    public double DefaultLeft => 10;

    public double DefaultBottom => 20;

    public (double X, double Y)? UserPreferredPosition
    {
        get => _userPreferredPosition;
        set => this.RaiseAndSetIfChanged(ref _userPreferredPosition, value);
    }
}
