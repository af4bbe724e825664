/*
 * Adds access to player controls on top of the multi-video player contract.
 */
using System.Collections.Generic;
using Pelberia.VideoPlayer.Core;

namespace Pelberia.Baseball.VideoPlayer.Avalonia.Factories
{
    public interface IFFMEMultiAngleVideoPlayer : IMultiVideoPlayer
    {
        /// <summary>
        /// Controls are typed only as object, so their concrete type is left to the implementation.
        /// </summary>
        IReadOnlyList<object> GetPlayerControls();
    }
}
