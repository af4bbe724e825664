namespace Pelberia.Client.Controls.Avalonia.Controls;

/// <summary>
/// Persistence backend for the editable "Custom" slots of <c>HarmonyColorPicker</c>.
/// </summary>
/// <remarks>
/// Color values flow through as hexadecimal <c>#AARRGGBB</c> strings so the same
/// interface can back a settings file, <c>IOptions&lt;SynergyOptions&gt;</c>, or
/// any other host configuration without pulling in additional types from the
/// control library.
///
/// <para>
/// The contract:
/// </para>
/// <list type="bullet">
///   <item><description>
///     <see cref="Load"/> returns exactly <see cref="SlotCount"/> entries on every
///     successful read. Null elements represent empty slots and must not be
///     filtered out — the position of each color corresponds to its slot index.
///   </description></item>
///   <item><description>
///     <see cref="Load"/> tolerates small inputs and returns a normalized list (shorter
///     lists are padded with <see langword="null"/> to <see cref="SlotCount"/>, longer
///     lists are truncated).
///   </description></item>
///   <item><description>
///     <see cref="Save"/> persists the supplied slots and raises
///     <see cref="ColorsChanged"/>. Saving fewer than <see cref="SlotCount"/> entries
///     is a programming error — callers that need to clear a slot should keep its
///     placeholder <c>null</c> instead of removing the entry.
///   </description></item>
///   <item><description>
///     Implementations must not block the UI thread on disk I/O longer than a
///     single write; long-running persistence should run off-thread and surface
///     errors via <see cref="ColorsChanged"/> instead of throwing.
///   </description></item>
/// </list>
/// </remarks>
public interface ICustomColorPaletteStore
{
    /// <summary>
    /// Number of editable custom slots exposed by the color picker.
    /// </summary>
    public const int SlotCount = 5;

    /// <summary>
    /// Raised after the underlying store has been mutated by an outside caller
    /// (e.g. a settings panel editor) so subscribers can refresh their bound
    /// view. Fires after the store has applied the change so subscribers re-read
    /// the new colors via <see cref="Load"/>.
    /// </summary>
    event EventHandler? ColorsChanged;

    /// <summary>
    /// Reads the current colors. Always returns exactly <see cref="SlotCount"/> entries
    /// — empty slots are <see langword="null"/> placeholders.
    /// </summary>
    IReadOnlyList<string?> Load();

    /// <summary>
    /// Persists the supplied slot contents. Callers should pass exactly
    /// <see cref="SlotCount"/> entries; implementations must raise
    /// <see cref="ColorsChanged"/> on success.
    /// </summary>
    void Save(IReadOnlyList<string?> colors);
}
