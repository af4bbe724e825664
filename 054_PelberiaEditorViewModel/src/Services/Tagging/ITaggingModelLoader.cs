/*
 * Loads the tagging canvas model for a tagging template reference asynchronously.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public interface ITaggingModelLoader
{
    Task<TaggingCanvasModel> Load(TaggingTemplateRef taggingTemplateRef);
}
