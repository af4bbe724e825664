namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Timeline types for export/print flyouts
/// </summary>
[Flags]
public enum TimelineType
{
    /// <summary>
    /// No timeline type; flag checks against None are always false.
    /// </summary>
    None = 0,
    /// <summary>
    /// Flag values are powers of two so that they can be combined.
    /// </summary>
    SynergySourceEdit = 2,
    TeamSourceEdit = 4,
    SourceEdit = 32,
    /// <summary>
    /// Union of every defined flag; a new flag must be added here too.
    /// </summary>
    All = SynergySourceEdit | TeamSourceEdit | SourceEdit,
}
