/*
 * Shows a fixed 20 by 20 image, decoded from a packaged asset when the control is built.
 */
using System;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Pelberia.Baseball.App.Controls
{
    /// <summary>
    /// The face of the video player's replay button: the replay icon.
    /// </summary>
    public sealed class VideoPlayerNameReplayButtonUiControl : UserControl
    {
        /// <summary>
        /// The avares scheme resolves to an asset embedded as an Avalonia resource at this path.
        /// </summary>
        private const string ReplayIcon = "avares://Pelberia/087_PelberiaBaseballApp/src/Resources/replay-line-dots.png";

        public VideoPlayerNameReplayButtonUiControl()
        {
            // Each instance opens and decodes the asset again.
            Content = new Image
            {
                Source = new Bitmap(AssetLoader.Open(new Uri(ReplayIcon))),
                Width = 20,
                Height = 20
            };
        }
    }
}
