#pragma warning disable CODE_ACTION
#pragma warning disable HAA0201
#pragma warning disable HAA0601
#pragma warning disable S1118
#pragma warning disable SA1309
namespace ReactiveUI.SourceGenerators;

/// <summary>
/// Enum for InheritanceModifier.
/// </summary>
internal enum InheritanceModifier
{
    /// <summary>
    /// The none.
    /// </summary>
    None,

    /// <summary>
    /// The virtual.
    /// </summary>
    Virtual,

    /// <summary>
    /// The override.
    /// </summary>
    Override,

    /// <summary>
    /// The new.
    /// </summary>
    New,
}
