/*
 * Converts the editor's video quality setting into the video player's quality enum.
 */
using Pelberia.Editor.Model;
using Pelberia.VideoPlayer.Core;

using System;

namespace Pelberia.Editor.View.Media
{
    internal static class VariantsExtensions
    {
        #region Methods

        /// <summary>
        /// Low, Medium and High map across by name; any other value, such as an undefined number
        /// cast to the enum, throws ArgumentOutOfRangeException.
        /// </summary>
        internal static VideoQuality GetVideoPlayerVideoQuality(this EditorVideoQuality editorVideoQuality)
            => editorVideoQuality switch
            {
                EditorVideoQuality.Low => VideoQuality.Low,
                EditorVideoQuality.Medium => VideoQuality.Medium,
                EditorVideoQuality.High => VideoQuality.High,
                _ => throw new ArgumentOutOfRangeException(nameof(editorVideoQuality), editorVideoQuality, null)
            };

        #endregion
    }
}
