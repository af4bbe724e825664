/*
 * Stores an edit's bulk text overlays as a serialized string in its BulkTextOverlayTemplate.
 * Reading deserializes that string. Writing first drops hidden bulk overlays and then serializes
 * the rest.
 */
using System.Linq;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services
{
    public class BulkTextOverlayPersistence : IBulkTextOverlayPersistence
    {
        private readonly ITextOverlaySerializer _serializer;
        private readonly ITextOverlayDeserializer _deserializer;

        public BulkTextOverlayPersistence(ITextOverlaySerializer serializer, ITextOverlayDeserializer deserializer)
        {
            _serializer = serializer;
            _deserializer = deserializer;
        }

        public TextOverlayModelV2? GetBulkTextOverlays(CustomerEdit edit)
        {
            var text = edit.BulkTextOverlayTemplate;
            // A null or empty template returns null without calling the deserializer.
            if (string.IsNullOrEmpty(text)) { return null; }
            // If the deserialized model is not a TextOverlayModelV2, the as-cast returns null.
            return _deserializer.Deserialize(text) as TextOverlayModelV2;
        }

        public void SetBulkTextOverlays(CustomerEdit edit, TextOverlayModelV2? model)
        {
            // A null model clears the stored template instead of serializing.
            if (model == null) { edit.BulkTextOverlayTemplate = null; return; }
            model = RemoveHiddenBulkTextOverlays(model);
            edit.BulkTextOverlayTemplate = _serializer.Serialize(model, true);
        }

        /// <summary>
        /// Returns a new model holding the filtered list, so the caller's model keeps all its
        /// overlays. Overlays whose configuration is not BulkTextOverlayShapeConfiguration are
        /// always kept. Bulk ones are kept when visible, or when they are set to show with data and
        /// were hidden by the user.
        /// </summary>
        private static TextOverlayModelV2? RemoveHiddenBulkTextOverlays(TextOverlayModelV2 model)
        {
            return new TextOverlayModelV2
            {
                TextOverlays = model.TextOverlays
                    .Where(o => o.Data.ShapeConfiguration is not BulkTextOverlayShapeConfiguration c || c.IsVisible || (c.IsVisibleWhenHasData && c.WasHiddenByUser))
                    .ToList()
            };
        }
    }
}
