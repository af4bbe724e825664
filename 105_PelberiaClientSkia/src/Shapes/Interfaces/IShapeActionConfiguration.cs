/*
 * Element action configuration that adds lead and lag times as unsigned 16-bit values and a hotkey
 * with its own validator. It also has flags for label behavior, sustain, disabling and hotkey
 * display.
 */
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IShapeActionConfiguration : IElementActionConfiguration
{
    ushort LeadTime { get; set; }
    ushort LagTime { get; set; }

    HotKey Hotkey { get; set; }

    bool EnforceLabelBehavior { get; set; }
    bool IsSustained { get; set; }
    bool EnforceDisabled { get; set; }
    bool ShowHotkey { get; set; }
    bool ShowTypeIndicator { get; }
    
    IDataValidator<HotKey> HotkeyValidator { get; set; }
}
