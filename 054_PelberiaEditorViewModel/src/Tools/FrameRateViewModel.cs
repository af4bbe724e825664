using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Tools;

/// <summary>
/// Represents a view model for a FPS indicator 
/// </summary>
public class FrameRateViewModel : Abstract.ReactiveViewModel
{
    private readonly IFrameRateCalculator _frameCalculator;

    private readonly IAppConfigurationService _appConfiguration;

    private IDisposable _frameSubscription;
    private bool _isDisposed;

    /// <summary>
    /// Gets a value indicating whether to hide this instance
    /// </summary>
    public bool IsHidden => _appConfiguration.IsPublic;
        
    /// <summary>
    /// Gets or sets the current calculated frame rate
    /// </summary>
    public int CurrentFrameRate { get => _currentFrameRate;
        set => this.RaiseAndSetIfChanged(ref _currentFrameRate, value); }

    private int _currentFrameRate;

    /// <summary>
    /// Initializes a new instance of the <see cref="FrameRateViewModel"/> class. 
    /// </summary>
    /// <param name="calculator">The frame rate calculator</param>
    /// <param name="appConfiguration">The application configuration service</param>
    public FrameRateViewModel(IFrameRateCalculator calculator, IAppConfigurationService appConfiguration)
    {
        _frameCalculator = calculator ?? throw new ArgumentNullException(nameof(calculator));
        _appConfiguration = appConfiguration ?? throw new ArgumentNullException(nameof(appConfiguration));

        // When hidden, no subscription is made and the calculator is never started, so the rate
        // stays at 0.
        if (IsHidden) return;

        // Rates are marshalled to the main scheduler because CurrentFrameRate raises change
        // notifications for the view.
        _frameSubscription = _frameCalculator.ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(fr => CurrentFrameRate = fr.Frames);

        _frameCalculator.Start();
    }

    protected override void Dispose(bool disposing)
    {
        // Guards against a second dispose; the calculator is disposed here even when it was never
        // started.
        if (!_isDisposed)
        {
            if (disposing)
            {
                _frameSubscription?.Dispose();
                _frameCalculator.Dispose();
            }

            _isDisposed = true;
        }

        base.Dispose(disposing);
    }
}
