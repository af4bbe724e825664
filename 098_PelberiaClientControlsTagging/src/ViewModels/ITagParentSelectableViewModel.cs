/*
 * Extends the tag parent contract with a read-only IsSelected flag.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels;

public interface ITagParentSelectableViewModel : ITagParentViewModel
{
    public bool IsSelected { get; }
}
