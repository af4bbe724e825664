/*
 * Both launch paths call EnsureInstalled first, so a missing Editor throws before any status is
 * reported or anything is sent to the communication service. LaunchEditor sends an empty string,
 * while the playlist path builds one CustomerClip per usable asset and wraps them in a
 * CustomerEdit. Initialize and Dispose do no work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaLix.Editor;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Client.Communication.Interfaces;

namespace Pelberia.Baseball.Video.EditorApp
{
    /// <summary>
    /// Opens the Editor through its URI scheme (the editor communication service) and hands it the
    /// clips of a playlist as an edit. A missing Editor fails with the install-editor message, which
    /// the callers answer with the download prompt.
    /// </summary>
    public sealed class EditorLauncher : IEditorLauncher
    {
        private readonly IEditorCommunicationService _editorCommunicationService;

        public EditorLauncher(IEditorCommunicationService editorCommunicationService)
        {
            _editorCommunicationService = editorCommunicationService;
        }

        public Task Initialize() => Task.CompletedTask;

        public async Task<bool> LaunchEditor(Action<EditorLauncherStatus> statusCallback)
        {
            EnsureInstalled();
            statusCallback?.Invoke(new EditorLauncherStatus("Opening the Editor..."));
            // Whenever no exception is thrown, the result is true.
            await _editorCommunicationService.SendEditAsync(string.Empty);
            return true;
        }

        public async Task LaunchEditorAndSendPlaylist(IEnumerable<VideoAsset> assets, Action<EditorLauncherStatus> statusCallback, bool isBaseball, string angleName = null)
        {
            EnsureInstalled();
            statusCallback?.Invoke(new EditorLauncherStatus("Sending the playlist to the Editor..."));
            // Each asset takes the clip of angleName, or its first angle video if that is null.
            // Assets whose clip is missing or whose start id is NoVideoAssetId are dropped before
            // Order is numbered, so orders stay contiguous: of assets A, B, C with B dropped, A
            // gets 0 and C gets 1.
            var clips = assets
                .Select(asset => (asset, clip: asset[angleName] ?? asset.AngleVideos.FirstOrDefault()))
                .Where(a => a.clip?.StartAssetId is { } id && id != VideoAsset.NoVideoAssetId)
                .Select((a, i) => new CustomerClip
                {
                    Title = a.asset.Title,
                    Order = i,
                    MediaSources = a.clip.VideoComponents
                        .Select(c => new MediaSource { MediaIdentifier = c.AssetId, SourceType = MediaSourceType.HyperAsset })
                        .ToList(),
                })
                .ToList();
            // ClipCount counts the kept clips, not the assets passed in.
            var edit = new CustomerEdit { Title = isBaseball ? "Baseball" : "Softball", ClipCount = clips.Count, Created = DateTime.UtcNow };
            await _editorCommunicationService.SendEditAsync(edit, clips);
        }

        /// <summary>
        /// A NotSupportedException from the install check counts as not installed, so callers
        /// always get the same InvalidOperationException with the install-editor message.
        /// </summary>
        private void EnsureInstalled()
        {
            bool installed;
            try
            {
                installed = _editorCommunicationService.IsApplicationInstalled();
            }
            catch (NotSupportedException)
            {
                installed = false;
            }

            if (!installed)
                throw new InvalidOperationException(Errors.IntallEditorError);
        }

        public void Dispose()
        {
        }
    }
}
