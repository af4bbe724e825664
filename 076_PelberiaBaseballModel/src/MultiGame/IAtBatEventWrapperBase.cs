/*
 * Wrapper state for an at-bat event: visibility, selection, disabled flags and a field-position
 * format marker. IsDisabled has no setter; only DisabledState can be set.
 */
namespace Pelberia.Baseball.Model.MultiGame;
public interface IAtBatEventWrapperBase
{
    bool IsVisible { get; set; }
    bool IsDisabled { get; }
    bool IsSelected { get; set; }

    AtBatEventDisabledState DisabledState { get; set; }

    bool IsOldFieldPositionFormat { get; }
}
