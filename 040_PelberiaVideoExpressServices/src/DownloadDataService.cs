/*
 * Routes download-job operations either to the legacy implementation in DownloadDataServiceBase or
 * to the VideoExpress API client, depending on the base's UseLegacyAPI flag, which every override
 * checks first. On the API path, job ids are cast between int and uint, and results are mapped
 * into the app's own models through the mapper classes. GetFiles also fills in each file's size,
 * asking a per-job download file service when the API reports zero. It also attaches a lazy URL
 * getter bound to the job's server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using DownloadConfiguration = Pelberia.VideoExpress.Model.Models.DownloadConfiguration;
using DownloadStatus = Pelberia.VideoExpress.Model.Models.DownloadStatus;
using DownloadFile = Pelberia.VideoExpress.Model.Models.DownloadFile;
using DownloadType = Pelberia.VideoExpress.Model.Models.DownloadType;
using DownloadServer = Pelberia.VideoExpress.Model.Models.DownloadServer;


namespace Pelberia.VideoExpress.Services
{
    public class DownloadDataService : DownloadDataServiceBase
    {
        private readonly IVideoExpressApiService _videoExpressApi;
        private readonly IConfigurationService _configurationService;
        private readonly IDownloadFileServiceRepository _downloadFileServiceRepository;
        private readonly ITimeZoneService _timeZoneService;

        /// <summary>
        /// userService and webClient are only handed to the base for the legacy path. The other
        /// dependencies are kept here as well for the API path.
        /// </summary>
        public DownloadDataService(
            IVideoExpressApiService videoExpressApi,
            IConfigurationService configurationService,
            IUserService userService,
            IDownloadFileServiceRepository downloadFileServiceRepository,
            IWebServiceClient webClient,
            ITimeZoneService timeZoneService
        ) : base(configurationService, userService, downloadFileServiceRepository, webClient)
        {
            _videoExpressApi = videoExpressApi;
            _configurationService = configurationService;
            _downloadFileServiceRepository = downloadFileServiceRepository;
            _timeZoneService = timeZoneService;
        }

        public override async Task<int> Create(DownloadType type, int gameID, int? uploadJobID)
        {
            if (UseLegacyAPI)
                return await base.Create(type, gameID, uploadJobID);
            // The enum is cast by numeric value, so members of the model DownloadType and the
            // client's DownloadType must keep matching values.
            var job = await _videoExpressApi.CreateDownload(new CreateDownload()
            {
                DownloadType = (Pelberia.Video.Express.Models.DownloadType)type,
                GameId = (uint)gameID,
                UploadJobId = (uint?)uploadJobID
            });
            return (int)job.Id;
        }

        public override async Task<int> Create(DownloadType type, int gameID, string profile)
        {
            if (UseLegacyAPI)
                return await base.Create(type, gameID, profile);
            // Same as the overload above, but the job is tied to a profile name instead of an
            // upload job.
            var job = await _videoExpressApi.CreateDownload(new CreateDownload()
            {
                DownloadType = (Pelberia.Video.Express.Models.DownloadType)type,
                GameId = (uint)gameID,
                Profile = profile
            });
            return (int)job.Id;
        }

        public override async Task<List<DownloadConfiguration>> GetConfig(int? downloadJobID)
        {
            if (UseLegacyAPI)
                return await base.GetConfig(downloadJobID);
            List<Download> downloads;
            if (downloadJobID.HasValue)
            {
                // A single requested job is wrapped in a list so both branches share the filtering
                // and mapping below.
                downloads =
                    new List<Download>(new[] { await _videoExpressApi.GetDownload((uint)downloadJobID.Value) });
            }
            else
            {
                downloads = await _videoExpressApi.GetDownloads();
            }
            // Cancelled and finished jobs are dropped, as the legacy report drops finished ones, so
            // a single such job asked for by id gives an empty list.
            return downloads
                .Where(x => x.Status != Pelberia.Video.Express.Models.DownloadStatus.Cancelled && x.Status != Pelberia.Video.Express.Models.DownloadStatus.Complete)
                .ToList()
                .Select(x => (DownloadConfiguration)DownloadMapper.ToDownloadItemModel(x,
                    _timeZoneService.DisplayTimeZone))
                .ToList();
        }

        public override async Task<bool> Update(int downloadJobID, int percent, bool complete, double mbps)
        {
            if (UseLegacyAPI)
                return await base.Update(downloadJobID, percent, complete, mbps);
            await _videoExpressApi.UpdateDownload((uint)downloadJobID, new UpdateDownload()
            {
                JobProgressPercent = percent,
                JobSuccess = complete,
                Bitrate = mbps
            });
            // The result is true once the API call has completed, without inspecting any response.
            return true;
        }

        public override async Task<DownloadStatus> GetStatus(int gameID, int downloadJobID)
        {
            if (UseLegacyAPI)
                return await base.GetStatus(gameID, downloadJobID);
            var update = await _videoExpressApi.UpdateDownloadStatus((uint)downloadJobID);
            // Missing values fall back to defaults: no UploadJobId gives 0, and no GameVideoStatus
            // gives the enum's default member.
            return new DownloadStatus()
            {
                UploadJobID = (int)(update.UploadJobId ?? 0),
                GameVideoStatus = update.GameVideoStatus.HasValue
                    ? GameVideoStatusMapper.ToGameVideoStatus(update.GameVideoStatus.Value)
                    : default,
                Server = update.Destination
            };
        }

        public override async Task<bool> Delete(int downloadJobID)
        {
            if (UseLegacyAPI)
                return await base.Delete(downloadJobID);
            
            await _videoExpressApi.DeleteDownload((uint)downloadJobID);
            return true;
        }

        public override async Task<List<DownloadFile>> GetFiles(DownloadConfiguration config)
        {
            if (UseLegacyAPI)
                return await base.GetFiles(config);

            var files = await _videoExpressApi.GetDownloadFiles((uint)config.DownloadJobID);

            var downloadFiles = DownloadFileMapper.ToDownloadFiles(files);
            foreach (var downloadFile in downloadFiles)
            {
                // The getter runs later. In a foreach, each iteration has its own downloadFile
                // variable, so each closure resolves the URL of its own file on config.Server.
                downloadFile.GetUrl = () => GetUrl((DownloadServer)config.Server, downloadFile);
                // Only files the API reports with size 0 and a non-blank URL are sized over the
                // network. Each lookup is awaited in turn, so the files are sized one after
                // another.
                if (downloadFile.FileSize == 0 && !string.IsNullOrWhiteSpace(downloadFile.Url))
                {
                    // The repository picks a service for this job and URL. new Uri throws for a
                    // relative or malformed URL string.
                    var service = _downloadFileServiceRepository.Get(config.DownloadJobID, new Uri(downloadFile.Url));
                    downloadFile.FileSize =
                        await service.GetSize(downloadFile.Url,  downloadFile.LocalName, config.DownloadJobID);
                }
            }

            // Files are returned in mapper order, with sizes filled in place.
            return downloadFiles;
        }
    }
}
