/*
 * Extends the read-write clip commands with edit playlists, batch delete, reordering, slides,
 * invitations, flags, watched state, enhanced data and a synchronous encrypted URL builder.
 */
namespace Pelberia.Api.Commands.Editor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaLix;
    using LanvaLix.Editor;

    public interface ICustomerClipsCommands :
        IReadWriteCommands<CustomerClip>
    {
        Task<Response<EditorPlaylist>> GetPlaylist(
            string editID, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes a batch of ids and returns a Response.
        /// </summary>
        Task<Response> Delete(
            IEnumerable<string> ids,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Each item maps a string key to a uint value; the pairs are sent for the given edit.
        /// </summary>
        Task<Response> Reorder(
            string editID, IDictionary<string, uint> items, CancellationToken cancellationToken = default);

        /// <summary>
        /// The slide arrives as a Stream with its file name, and the call returns a reference to
        /// the new clip.
        /// </summary>
        Task<Response<CustomerClipRef>> AddSlideToEdit(
            CustomerClip item,
            string fileName, Stream slide, CancellationToken cancellationToken = default);

        /// <summary>
        /// Slides are fetched by Guid, not by string id, and come back as binary content.
        /// </summary>
        Task<Response<BinaryContent>> GetSlide(
            Guid id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes an invite id and returns the edit playlist as a page.
        /// </summary>
        Task<Response<EditorPlaylist>> ProcessEditInvitation(
            string inviteID,
            int? skip = null, int? take = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// The only synchronous member: it builds the URL string from an asset id, a start and end
        /// given as ulong, a quality, a clip name and an optional auth token.
        /// </summary>
        string GenerateEncryptedUrl(
            string assetId,
            ulong start,
            ulong end,
            string quality,
            string clipName,
            string authToken = null);

        /// <summary>
        /// Applies one flag value to every clip id passed.
        /// </summary>
        Task<Response> SetIsFlagged(
            IEnumerable<string> clipIds, bool isFlagged, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes an array of ClipWatched entries so that many clips can be updated in one call.
        /// </summary>
        Task<Response> SetWatched(ClipWatched[] clipData, CancellationToken cancellationToken = default);

        Task<Response<List<CustomerClip>>> GetClipsByEditId(string editId,
            CancellationToken cancellationToken = default);

        Task<Response<List<ClipEnhancedData>>> GetClipsEnhancedData(
            ClipEnhancedDataRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns only clip id strings for the edit.
        /// </summary>
        Task<Response<List<string>>> GetPlaylistClipsIds(string editId, CancellationToken cancellationToken = default);
    }
}
