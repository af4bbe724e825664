namespace Pelberia.Editor.ViewModel.Panels
{
    /// <summary>
    /// Represents a timeline type option with its name and type.
    /// </summary>
    public record TimelineTypeOption(TimelineType TimelineType, string Name);
}
