/*
 * Enumerates inheritance modifiers: none, virtual, override or new.
 */
namespace ReactiveUI.SourceGenerators;

internal enum InheritanceModifier
{
    None,
    Virtual,
    Override,
    New
}
