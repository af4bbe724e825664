using System;
using System.Reactive.Linq;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    /// <summary>
    /// Gives information about commands enablement status for given collection of assets.
    /// </summary>
    public enum AssetViewModelBulkCanExecute
    {
        /// <summary>
        /// Ability to download all selected assets.
        /// </summary>
        Download,
        /// <summary>
        /// Ability to convert all selected assets.
        /// </summary>
        Convert,
        /// <summary>
        /// Ability to upload all selected assets.
        /// </summary>
        Upload,
        /// <summary>
        /// Ability to convert and upload all selected assets.
        /// </summary>
        ConvertAndUpload,
        /// <summary>
        /// Ability to set game for all selected assets.
        /// </summary>
        SetGameType,
        /// <summary>
        /// Ability to delete local and cloud for all selected assets.
        /// </summary>
        DeleteLocalAndCloud,
        /// <summary>
        /// Ability to unpick game type for all selected assets.
        /// </summary>
        UnpickGame
    }
}
