/*
 * Extends the tagging media source adapter with the identifier of its edit.
 */
namespace Pelberia.Editor.ViewModel.Dialogs
{
    internal interface ITaggingMediaSourceAdapterContext : ITaggingMediaSourceAdapter
    {
        string EditId { get; }
    }
}
