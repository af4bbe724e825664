using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Model.TextOverlay;
using TextOverlay = LanvaLix.Editor.TextOverlay;

namespace Pelberia.Editor.ViewModel.Services
{
    /// <summary>
    /// Registry of text overlay info for each clip, keyed by clip id.
    /// </summary>
    public interface ITextOverlayRegistryService
    {
        /// <summary>
        /// Attempts to retrieve text overlay information by the given clipId.
        /// </summary>
        ClipOverlayInfo Get(string clipId);

        /// <summary>
        /// Attempts to return the text overlay info by the given clip id, or creates a new one from the supplied model.
        /// </summary>
        /// <param name="clipId">the unique identification of the text overlay info.</param>
        /// <param name="clipTransientId">the database id, if reloaded from db.</param>
        /// <param name="model">text overlay model if existing in db.</param>
        ClipOverlayInfo GetOrCreate(string clipId, string clipTransientId, TextOverlay model = null);

        /// <summary>
        /// Do the actual serialization of the TextOverlay.
        /// </summary>
        Task Save(ClipOverlayInfo model, IEnumerable<IImageConfiguration> imageCfgs, ITextOverlayElement dataAdapter);

        /// <summary>
        /// Just saves the textoverlay data. Serialization already done.
        /// </summary>
        Task Save(ClipOverlayInfo model);

        /// <summary>
        /// Bulk loading of specified textoverlays.
        /// </summary>
        Task Load(string editId, IEnumerable<TextOverlayWithClipId> overlays);

        /// <summary>
        /// Drops the overlay info of the given clips from the registry.
        /// </summary>
        void Unload(IEnumerable<TextOverlayClipIdsEventArgs.ClipIdsTuple> clipIds);
    }
}
