using Pelberia.Editor.Model.Events;

using System;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    /// <summary>
    /// Keeps a memory of opened asset panel tabs.
    /// </summary>
    public interface IAssetPanesManager
    {
        /// <summary>
        /// These calls record the placements where each asset's panel is open, and IsOpenedAt
        /// queries them.
        /// </summary>
        void OpenedAt(string assetId, PanelPlacement placement);
        void ClosedAt(string assetId, PanelPlacement placement);
        bool IsOpenedAt(string assetId, PanelPlacement placement);

        /// <summary>
        /// Emits whenever any asset is being opened at any location.
        /// </summary>
        IObservable<string> AssetOpenedChanged { get; }
    }
}
