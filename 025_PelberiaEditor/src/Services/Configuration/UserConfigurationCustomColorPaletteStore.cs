/*
 * Backs the custom color palette with the user configuration options. Load always returns exactly
 * five normalized colors, and Save merges the new colors with the stored ones before writing them
 * back. Subscribing to the service's Loaded event in the constructor lets listeners reload through
 * ColorsChanged once configuration arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Avalonia.Controls;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Configuration;

public sealed class UserConfigurationCustomColorPaletteStore : ICustomColorPaletteStore {
    private readonly IUserConfigurationService _userConfigurationService;

    public UserConfigurationCustomColorPaletteStore(IUserConfigurationService userConfigurationService) {
        _userConfigurationService = userConfigurationService;
        _userConfigurationService.Loaded += OnUserConfigurationLoaded;
    }

    public event EventHandler ColorsChanged;

    public IReadOnlyList<string> Load() {
        // Passes null when no custom color options exist yet, leaving NormalizeColors to fill
        // defaults.
        return Normalize(_userConfigurationService.Options.Current.CustomColorsOptions?.Colors);
    }

    public void Save(IReadOnlyList<string> colors) {
        var storedColors = CustomColorsOptions.MergeColors(colors, _userConfigurationService.Options.Current.CustomColorsOptions?.Colors).ToList();
        _userConfigurationService.Options.Current.Update(options => {
            options.Colors = storedColors;
        });

        // The save task is not awaited, so Save returns before persisting finishes.
        _userConfigurationService.SaveCustomColorsOptions().Forget();
    }

    private void OnUserConfigurationLoaded(object sender, EventArgs e) {
        ColorsChanged?.Invoke(this, EventArgs.Empty);
    }

    private static IReadOnlyList<string> Normalize(IEnumerable<string> colors) {
        var normalizedColors = CustomColorsOptions.NormalizeColors(colors);
        // Requires NormalizeColors to return at least five entries, and drops any beyond the
        // fifth.
        var palette = new string[5];
        for (var index = 0; index < 5; index++) {
            palette[index] = normalizedColors[index];
        }
        return palette;
    }
}
