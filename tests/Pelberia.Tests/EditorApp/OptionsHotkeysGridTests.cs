using System.Linq;
using Avalonia.Collections;
using Avalonia.Headless.XUnit;
using Pelberia.Editor.View.Abstraction;

namespace Pelberia.Tests.EditorApp;

public class OptionsHotkeysGridTests
{
    // The rows stand for AppAction (grouped by the same HotkeySection path): AppAction itself can't
    // be made while 008's ActionKeysExtensions type initializer throws.
    public sealed record HotkeyRow(string HotkeySection);

    [AvaloniaFact]
    public void The_hotkeys_grid_groups_the_actions_by_their_hotkey_section()
    {
        var view = new DataGridCollectionView(new[]
        {
            new HotkeyRow("Playback"), new HotkeyRow("Tagging"), new HotkeyRow("Playback")
        });

        _ = new OptionsHotkeysGridView { AllowItemsSourceOfAnyType = true, ItemsSource = view };

        Assert.Equal(new object[] { "Playback", "Tagging" },
            view.Groups.Cast<DataGridCollectionViewGroup>().Select(g => g.Key).ToArray());
    }
}
