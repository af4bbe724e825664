using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Keeps the "don't show again" list of one kind of info item (bubbles, dialogs) in the user's
/// options: the derived class says where the list is stored and which kinds can be toggled.
/// Every change is written back and the view options are saved.
/// </summary>
public abstract class DontShowOptionsSettingsManager<TKind> : ReactiveViewModel where TKind : struct, Enum
{
    private readonly IUserConfigurationService _userConfigurationService;

    protected DontShowOptionsSettingsManager(IUserConfigurationService userConfigurationService)
    {
        _userConfigurationService = userConfigurationService;
        // The user's stored lists arrive with the options after sign-in: what shows is told anew then.
        Observable.FromEventPattern(h => userConfigurationService.Loaded += h, h => userConfigurationService.Loaded -= h)
            .ObserveOnUI()
            .Subscribe(_ => this.RaisePropertyChanged(nameof(InfoButtonVisibilities)))
            .DisposeWith(Disposables);
    }

    protected abstract IEnumerable<TKind> GetToggleableKinds();

    protected abstract List<TKind> GetListFromOptions(AppUserOptions appUserOptions);

    protected abstract void UpdateToOptions(AppUserOptions appUserOptions, List<TKind> hiddenKinds);

    private List<TKind> HiddenKinds => GetListFromOptions(_userConfigurationService.Options.Current);

    public IReadOnlyDictionary<TKind, bool> InfoButtonVisibilities
    {
        get
        {
            var hidden = HiddenKinds;
            return GetToggleableKinds().ToDictionary(kind => kind, kind => !hidden.Contains(kind));
        }
    }

    public bool CanHideAll => GetToggleableKinds().Except(HiddenKinds).Any();

    public bool CanRestoreAll => HiddenKinds.Count > 0;

    public bool CanShow(TKind kind) => !HiddenKinds.Contains(kind);

    public void HideAll() => Store(GetToggleableKinds().Union(HiddenKinds).ToList());

    public void RestoreAll() => Store([]);

    /// <summary>
    /// Returns false when the kind was already hidden.
    /// </summary>
    public bool SetDoNotShowAgain(TKind kind)
    {
        var hidden = HiddenKinds;
        if (hidden.Contains(kind))
            return false;
        hidden.Add(kind);
        Store(hidden);
        return true;
    }

    private void Store(List<TKind> hiddenKinds)
    {
        UpdateToOptions(_userConfigurationService.Options.Current, hiddenKinds);
        _userConfigurationService.SaveViewOptions();
        this.RaisePropertyChanged(nameof(InfoButtonVisibilities));
        this.RaisePropertyChanged(nameof(CanHideAll));
        this.RaisePropertyChanged(nameof(CanRestoreAll));
    }
}
