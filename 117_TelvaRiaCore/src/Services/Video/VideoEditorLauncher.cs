/*
 * Starts the external video editor for a report context. LaunchEditor asks the user for editor
 * parameters through a modal, has the data provider generate a playlist under a progress
 * indicator, builds a custom-URI link from the configured scheme and opens it through the links
 * navigator. The flow stops at a closed dialog, at a missing playlist or at a link that cannot be
 * opened. The last two cases tell the user through a message box.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using TelvaRia.Core.StateProviders;
using Pelberia.Common;
using System.Web;
using Serilog;
using System;

namespace TelvaRia.Core.Services.Video
{
    public class VideoEditorLauncher : IVideoEditorLauncher
    {
        private readonly IDataProvider _dataProvider;
        private readonly IConfigurationProvider _configProvider;
        private readonly IGlobalProgressStateProvider _globalProgressStateProvider;
        private readonly IAppModalsService _modalsService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ILinksNavigator _navigator;

        public VideoEditorLauncher(IDataProvider dataProvider, IConfigurationProvider configProvider, 
            ILinksNavigator processLauncher, IGlobalProgressStateProvider globalProgressStateProvider, 
            IAppModalsService modalsService, IMessageBoxService messageBoxService)
        {
            _dataProvider = dataProvider;
            _configProvider = configProvider;
            _navigator = processLauncher;
            _globalProgressStateProvider = globalProgressStateProvider;
            _modalsService = modalsService;
            _messageBoxService = messageBoxService;
        }

        public async Task LaunchEditor(VideoEditorContext context)
        {
            var playerParams = await _modalsService.OpenVideoEditorParamsModal();

            if (playerParams is null)
            {
                return; // Skip the rest if the dialog was closed
            }

            // The clip limit the user chose is passed as the playlist limit and again inside the
            // link, so both agree.
            var playlistId = await GetPlaylistId(context, playerParams.MaxClips);

            // A null ID covers both a playlist with no content and a handled generation error. In
            // the error case the user first sees the error message and then this info message as
            // well.
            if (playlistId is null)
            {
                await _messageBoxService.ShowMessage("Info", "No video content available");
                return;
            }

            var uri = BuildEditorLink(playlistId, playerParams);

            try
            {
                // OpenLink returns false when the link could not be opened, and that case is
                // reported as the editor not being installed. A thrown exception is logged and
                // shown instead.
                var result = _navigator.OpenLink(uri);

                if (!result)
                {
                    await _messageBoxService.ShowMessage("Error", "Video editor is not installed.");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occurred when attempting to open video editor.");
                await _messageBoxService.ShowMessage("Error", "Error occurred when attempting to open video editor.");
            }
        }

        private async Task<string?> GetPlaylistId(VideoEditorContext context, int maxClips)
        {
            // The progress scope is disposed when the method returns, so the indicator clears
            // after success, after a handled error or after an unhandled exception.
            using var _ = _globalProgressStateProvider.IsGeneratingPlaylist.SetProgress("Generating playlist...");

            // Only timeouts, cast failures and HTTP errors are caught and reported, after which
            // the method returns null. Other exceptions reach LaunchEditor's caller.
            try
            {
                return await _dataProvider.GeneratePlaylist(
                    reportDescriptor: context.ReportDescriptor,
                    expression: context.ReportExpression,
                    filtrationStatistic: context.FiltrationStatistic,
                    limit: maxClips);
            }
            catch (TimeoutException ex)
            {
                await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Unable to load video data. Connection has timed out.");
            }
            catch (InvalidCastException ex)
            {
                await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Unable to load video data.");
            }
            catch (HttpRequestException ex)
            {
                await _messageBoxService.LogErrorAndNotify(ex, $"An error occurred. Unable to load video data.");
            }

            return default;
        }

        private string BuildEditorLink(string playlistId, VideoEditorParams playerParams)
        {
            var uriScheme = _configProvider.SynergyDesktopEditorUriScheme;
            // StandardQuality selects profile2; otherwise profile1 is used.
            var resolution = playerParams.StandardQuality ? "profile2" : "profile1";

            // The link has the form
            // scheme:OpenEdit?playlistId=…&maxclips=…&title=…&bFullGame=0&profile=…. For example,
            // MaxClips 50 with StandardQuality gives maxclips=50&…&profile=profile2.
            var builder = new StringBuilder(uriScheme + ":OpenEdit?");
            builder.Append($"playlistId={playlistId}&");
            builder.Append($"maxclips={playerParams.MaxClips}&");
            // Only the title is URL-encoded; the other values are inserted as they are.
            builder.Append($"title={HttpUtility.UrlEncode(playerParams.PlayListTitle)}&");
            builder.Append("bFullGame=0&");
            builder.Append($"profile={resolution}");

            return builder.ToString();
        }
    }
}
