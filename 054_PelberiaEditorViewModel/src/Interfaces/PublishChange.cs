namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Reports a publish status change for an individual edit.
    /// </summary>
    /// <param name="EditId">The edit whose publish status changed.</param>
    /// <param name="IsPublished"><see langword="true"/> when published, <see langword="false"/> when unpublished.</param>
    public record PublishChange(string EditId, bool IsPublished);
}
