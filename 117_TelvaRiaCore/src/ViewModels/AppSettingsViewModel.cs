/*
 * A modal that edits the UseGpu application setting. It copies the stored value into UseGpu when
 * built and writes it back and saves only when the user confirms.
 */
using ReactiveUI;
using TelvaRia.Model.Services;
using Pelberia.Common;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels;

[CacheableViewModel(IsCached = false, AllowDispose = true)]
public class AppSettingsViewModel : ModalViewModelBase<bool>, INavigationTargetAsync
{
    private readonly IAppSettingsProvider _appSettingsProvider;
    private bool? _useGpu;

    public AppSettingsViewModel(IAppSettingsProvider appSettingsProvider)
        : base("Application Settings")
    {
        _appSettingsProvider = appSettingsProvider;

        // Edits work on this copy, so closing without confirming leaves the stored setting
        // unchanged.
        UseGpu = appSettingsProvider.Settings.UseGpu;
    }

    /// <summary>
    /// Nullable, so the setting can also be left unset rather than only on or off.
    /// </summary>
    public bool? UseGpu
    {
        get => _useGpu;
        set => this.RaiseAndSetIfChanged(ref _useGpu, value);
    }

    public Task OnNavigatedTo() => Task.CompletedTask;

    protected override Task OnYes()
    {
        // The value is written before SaveSettings so the saved settings include it; base.OnYes
        // runs only after both.
        _appSettingsProvider.Settings.UseGpu = UseGpu;
        _appSettingsProvider.SaveSettings();

        return base.OnYes();
    }
}
