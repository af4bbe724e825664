using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services
{
    /// <summary>
    /// Stores the bulk text overlays of an edit as a single model.
    /// </summary>
    public interface IBulkTextOverlayPersistence
    {
        /// <summary>
        /// Retrieves bulk text overlay for the given edit.
        /// </summary>
        TextOverlayModelV2 GetBulkTextOverlays(CustomerEdit edit);

        /// <summary>
        /// Persist bulk text overlays for the given edit.
        /// </summary>
        void SetBulkTextOverlays(CustomerEdit edit, TextOverlayModelV2 model);
    }
}
