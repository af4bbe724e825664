namespace Pelberia.Baseball.Controls;

/// <summary>
/// The chart controls' strings (their resource file is not in the tree); each reads as its name.
/// The presenters use Selected in the keys of their pen caches.
/// </summary>
internal static class ControlsResources
{
    internal static string Selected => nameof(Selected);
}
