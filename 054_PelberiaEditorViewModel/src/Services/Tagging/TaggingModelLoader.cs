/*
 * Loads a tagging template by id from the data provider, encodes its Data string as UTF-8 and
 * deserializes it into a canvas model, then applies ReplaceFontIfNeeded. A missing template, a
 * null deserialization result or an exception thrown while fetching or deserializing is logged and
 * gives null, so callers must check the result.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Data.Queries;
using LanvaLix.Config;

using System.Text;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public class TaggingModelLoader : ITaggingModelLoader
{
    private readonly IDataProvider _dataProvider;
    private readonly ITaggingModelDeserializer _taggingModelDeserializer;

    public TaggingModelLoader(IDataProvider dataProvider, ITaggingModelDeserializer taggingModelDeserializer)
    {
        _dataProvider = dataProvider;
        _taggingModelDeserializer = taggingModelDeserializer;
    }

    public async Task<TaggingCanvasModel> Load(TaggingTemplateRef taggingTemplateRef)
    {
        TaggingCanvasModel? taggingCanvasModel = null;

        try
        {
            var template = await _dataProvider.EventTags.GetTemplate(taggingTemplateRef.Id).ConfigureAwait(true);
            if (template == null)
            {
                Serilog.Log.Error("Cannot get tagging template for {TaggingTemplateRefId}", taggingTemplateRef.Id);
                return null;
            }

            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(template.Data));
            taggingCanvasModel = await _taggingModelDeserializer.Deserialize(stream);
            if (taggingCanvasModel == null)
            {
                Serilog.Log.Error("Cannot deserialize tagging template for {TaggingTemplateRefId}", taggingTemplateRef.Id);
                return null;
            }
            taggingCanvasModel.ReplaceFontIfNeeded();
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "Cannot load tagging template for {TaggingTemplateRefId}", taggingTemplateRef.Id);
        }

        // If ReplaceFontIfNeeded throws, the model has already been assigned, so the deserialized
        // model is still returned after the error is logged.
        return taggingCanvasModel;
    }
}
