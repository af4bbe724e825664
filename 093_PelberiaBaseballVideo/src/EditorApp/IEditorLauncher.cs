/*
 * Declares a disposable launcher for an external editor, with members to initialize it, launch it
 * while reporting status through a callback, or launch it and send video assets.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;


namespace Pelberia.Baseball.Video.EditorApp
{
    public interface IEditorLauncher : IDisposable
    {
        Task Initialize();

        /// <summary>
        /// Launches the editor.
        /// </summary>
        Task<bool> LaunchEditor(Action<EditorLauncherStatus> statusCallback);

        /// <summary>
        /// Unlike LaunchEditor, this returns no success flag, so progress reaches the caller only
        /// through statusCallback.
        /// </summary>
        Task LaunchEditorAndSendPlaylist(IEnumerable<VideoAsset> assets, Action<EditorLauncherStatus> statusCallback, bool isBaseball, string angleName = null);
    }
}
