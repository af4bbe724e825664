namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// The settings of a button: its text box look plus the action it triggers.
/// </summary>
public interface IActionableShapeConfiguration : ITextBoxConfiguration, IShapeActionConfiguration, IShapeConfiguration
{
}
