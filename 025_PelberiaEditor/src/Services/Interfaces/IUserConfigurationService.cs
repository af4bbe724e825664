/*
 * Declares the asynchronous load and save surface for user configuration. Options and
 * DefaultAppActions expose current values, Load and LoadAppActions read settings, and a Loaded
 * event is available to listeners. Each SaveXxx method covers one options section, while Save
 * covers everything at once.
 */
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Services.Interfaces
{
    public interface IUserConfigurationService
    {
        IOptionsProvider Options { get; }

        AppActionLayout DefaultAppActions { get; }

        event EventHandler Loaded;

        Task Load();

        Task LoadAppActions();

        Task SaveAppActions();

        Task SaveGeneralOptions();

        Task SaveTextOverlayOptions();

        Task SaveTaggingOptions();

        Task SaveSlidesOptions();

        Task SaveLivePreviewPlayerOptions();

        Task SaveCustomActionKeyOptions();

        Task SaveViewOptions();

        Task SaveTimelinePanelOptions();

        Task SaveControlPanelOptions();

        Task SaveImportOptions();

        Task SaveExportOptions();

        Task SavePlaybackOptions();

        Task SaveSacsOptions();

        Task SaveUnseenEditsOptions();

        Task SaveGridSortOptions();

        Task SaveCustomColorsOptions();

        Task SaveSearchPanelFilterOptions();

        /// <summary>
        /// raiseEvent defaults to true, so a plain Save() call gets the event-raising behavior.
        /// </summary>
        Task Save(bool raiseEvent = true);
    }    
}
