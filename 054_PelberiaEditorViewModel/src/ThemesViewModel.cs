/*
 * Holds the list of available themes and the selected one, and passes each newly selected theme to
 * a target. Load fills the list from the provider and selects its first theme.
 */
using ReactiveUI;
using Pelberia.Themes;

namespace Pelberia.Editor.ViewModel;

public class ThemesViewModel : ReactiveObject
{
    private readonly IThemeProvider _provider;
    private readonly IThemeTarget _target;
    private IEnumerable<Theme> _themes;
    private Theme _currentTheme;

    public Theme CurrentTheme
    {
        get => _currentTheme;
        set
        {
            // Themes are compared by Name, so a different instance with the same name is ignored
            // and the target is not called. The value must not be null.
            if (_currentTheme?.Name != value.Name)
            {
                _currentTheme = value;

                _target.Accept(value);

                this.RaisePropertyChanged();
            }
        }
    }

    public IEnumerable<Theme> Themes
    {
        get => _themes;
        private set => this.RaiseAndSetIfChanged(ref _themes, value);
    }

    public ThemesViewModel(IThemeProvider provider, IThemeTarget target)
    {
        _provider = provider ?? throw new ArgumentNullException(nameof(provider));
        _target = target ?? throw new ArgumentNullException(nameof(target));
    }

    public void Load()
    {
        Themes = _provider.LoadAll();
        // First throws InvalidOperationException if the provider returns no themes.
        CurrentTheme = Themes.First();
    }
}
