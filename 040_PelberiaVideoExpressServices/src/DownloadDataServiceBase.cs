/*
 * Drives download jobs through the Main API: it starts, cancels and reports progress on jobs,
 * reads the user's unfinished download configurations and a job's status, and lists the files a
 * job must fetch. Each call passes a method name and alternating name/value arguments to
 * CallMainAPI, which prefixes the configured Main API URL and sends the user's token. File lists
 * instead come from a download server's own API, are parsed from table text into DownloadFile
 * objects, and each file gets a deferred GetUrl for that server. Full game file lists then have
 * their sizes fetched concurrently through per-job file services.
 */
using Newtonsoft.Json;
using Serilog;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services
{
    public class DownloadDataServiceBase : IDownloadDataService
    {
        #region Setup
        private IConfigurationService _configurationService;
        private IUserService _userService;
        private IWebServiceClient _webClient;
        private IDownloadFileServiceRepository _downloadFileServiceRepository;

        public DownloadDataServiceBase(IConfigurationService configurationService, IUserService userService, IDownloadFileServiceRepository downloadFileServiceRepository, IWebServiceClient webClient)
        {
            _configurationService = configurationService;
            _userService = userService;
            _webClient = webClient;
            _downloadFileServiceRepository = downloadFileServiceRepository;

            // Dont redact tokens on the internal Main API
            webClient.RedactTokens = _configurationService.AppVersion != "Local";
        }
        #endregion
        #region  Download Properties
        protected bool UseLegacyAPI => _userService.UseLegacyAPI;
        #endregion
        #region Public Interface for Installation
        public virtual async Task<int> Create(DownloadType type, int gameID, int? uploadJobID)
        {
            // Only raw game, non-game and data downloads start here; full game video goes through the
            // overload that takes a profile string, and any other type returns 0.
            if (type == DownloadType.GameRaw || type == DownloadType.NonGame || type == DownloadType.Data)
            {
                // A missing upload job ID is sent as 0.
                var result = await CallMainAPI<string>("StartDownload", "iGameID", gameID, "iUploadJobID", uploadJobID ?? 0);
                // The response text holds the new job ID, so a failed call or unparseable text
                // yields 0, meaning no job was started.
                return result.Success ? result.Response.TryParseInt(0) : 0;
            }
            return 0;
        }

        public virtual async Task<int> Create(DownloadType type, int gameID, string profile)
        {
            if (type == DownloadType.GameSegments)
            {
                var result = await CallMainAPI<string>("StartFullGameDownload2", "iGameID", gameID, "strProfile", profile);
                return result.Success ? result.Response.TryParseInt(0) : 0;
            }
            return 0;
        }

        public virtual async Task<bool> Delete(int downloadJobID)
        {
            var result = await CallMainAPI<Void>("CancelDownload", "iDownloadJobID", downloadJobID);
            return result.Success;
        }

        public virtual async Task<bool> Update(int downloadJobID, int percent, bool complete, double mbps)
        {
            // The invariant culture keeps the decimal point fixed, so 2.5 is sent as "2.5" and not
            // "2,5" under a comma-decimal locale.
            var result = await CallMainAPI<Void>("UpdateDownload", "iDownloadJobID", downloadJobID, "iPercent", percent, "bComplete", complete, "dMBps", mbps.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return result.Success;
        }

        public virtual async Task<List<DownloadConfiguration>> GetConfig(int? downloadJobID)
        {
            // For example, customer 42 and job 7 give
            // "VEUserDownloads:iCustomerID=42;iDownloadJobID=7".
            var strReport = $@"VEUserDownloads:iCustomerID={_userService.Credential.CustomerID}";
            if (downloadJobID.HasValue)
            {
                strReport += $@";iDownloadJobID={downloadJobID}";
            }
            var result = await CallMainAPI<string>("GetReportData6", "strColumns", "", "OutputType", "1", "strReport", strReport);

            if (result.Success)
            {
                // Rows whose DLProgress is "Complete" are dropped, and when a job ID is given only
                // that job's row is kept, checked again on this side; each row is cast to a
                // DownloadConfiguration.
                return GenericMapper.Map<DownloadItemModel>(TableParser.ParseTableResult(result.Response))
                    .Where(x => x.DLProgress != "Complete")
                    .Where(x => !downloadJobID.HasValue || x.DownloadJobID == downloadJobID.Value)
                    .Select(x => (DownloadConfiguration)x).ToList();
            }
            // A failed call gives null, while an empty list means there are no pending downloads.
            return null;
        }


        public virtual async Task<DownloadStatus> GetStatus(int gameID, int downloadJobID)
        {
            var status = await CallMainAPI<string>("GetDownloadStatus", "iGameID", gameID, "iDownloadJobID", downloadJobID);
            var result = new DownloadStatus();
            var response = status.Response ?? "";
            // The response is split on ';' and its first field parsed; a missing or unparseable
            // field gives 0. Values above 2 are taken as an upload job ID and leave
            // GameVideoStatus at its default, so "12345;srv" gives UploadJobID 12345 and Server
            // "srv".
            var id = response.Split(';').FirstOrDefault().TryParseInt() ?? 0;
            // Not installed is no video yet, installed is a finished video, and an update on its
            // way is a video still in progress.
            if (id == 0) result.GameVideoStatus = GameVideoStatus.Unknown;
            else if (id == 1) result.GameVideoStatus = GameVideoStatus.Done;
            else if (id == 2) result.GameVideoStatus = GameVideoStatus.InProgress;
            else result.UploadJobID = id;
            // With no ';' in the response the last field is the whole text, so "1" gives Server
            // "1".
            result.Server = response.Split(';').LastOrDefault();
            return result;
        }

        public virtual async Task<List<DownloadFile>> GetFiles(DownloadConfiguration config)
        {
            if (config.Type == DownloadType.GameSegments)
            {
                // Full game video downloads use "high" when IsHD is true and "mid" when it is false or
                // unset.
                return await GetFiles(config.GameID, config.IsHD ?? false ? "high" : "mid", config.DownloadJobID);
            }
            else if (!config.Server.IsNullOrWhiteSpace() && config.UploadJobID != null && config.UploadJobID != 0)
            {
                return await GetFiles(config.Server, config.UploadJobID.Value);
            }
            return null;
        }

        private async Task<List<DownloadFile>> GetFiles(int gameID, string profile, int downloadJobID)
        {
            var files = await GetFiles("", "GetFullGameUploadFiles2", "iGameID", gameID, "strLocation", "", "strProfile", profile);
            // A failed listing (null) or an empty one is returned as it is.
            if (files.IsNullOrEmpty()) return files;
            // Sizes are fetched concurrently; each file's failure is logged and swallowed, so that
            // file keeps its unset FileSize while the rest finish.
            await Task.WhenAll(files.Select(async file =>
            {
                try
                {
                    if (!file.Url.IsNullOrWhiteSpace())
                    {
                        // The file service is looked up by job ID and URL, and a malformed URL
                        // throws here and is caught below.
                        var fileService = _downloadFileServiceRepository.Get(downloadJobID, new Uri(file.Url));
                        // The size is asked for at the https form of the URL.
                        file.FileSize = await fileService.GetSize(file.Url.Replace("http://", "https://"), file.LocalName, downloadJobID);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, e.FullDetails());
                }
            }));
            return files;
        }

        private async Task<List<DownloadFile>> GetFiles(string location, int uploadJobID)
        {
            return await GetFiles(location, "GetUploadFiles", "iUploadJobID", uploadJobID, "strLocation", location);
        }
        #endregion 
        #region Private - Main API
        /// <summary>
        /// Gives DoMethodRequest the result type name: string gives "String", and the private Void
        /// marker gives an empty name.
        /// </summary>
        private string GetTypeName<T>()
        {
            var result = typeof(T).Name;
            if (result == "Void") result = "";
            if (!result.IsNullOrWhiteSpace())
            {
                result = char.ToUpper(result[0]) + result.Substring(1);
            }
            return result;
        }

        private async Task<Session.WebResult.WebRequestResult> CallMainAPI<T>(string name, params object[] args)
        {
            var url = _configurationService.MainAPIUrl + "/" + name;
            return await _webClient.DoMethodRequest(url, _userService.Token, GetTypeName<T>(), args);
        }

        private async Task<Session.WebResult.WebRequestResult> CallVideoExpressServerMethod<T>(DownloadServer server, string name, params object[] args)
        {
            // The base URL comes from the server's DownloadApi and the configuration.
            var baseURL = server.DownloadApi(_configurationService);
            var url = baseURL + "/" + name;
            return await _webClient.DoMethodRequest(url, _userService.Token, GetTypeName<T>(), args);
        }
        private async Task<List<DownloadFile>> GetFiles(string server, string method, params object[] args)
        {
            // The server string is converted to a DownloadServer, which picks the API endpoint.
            var result = await CallVideoExpressServerMethod<string>((DownloadServer)server, method, args);
            if (result.Success)
            {
                var files = GenericMapper.Map<DownloadFile>(TableParser.ParseTableResult(result.Response));
                // The link is built only when GetUrl is called, so it uses the token current at
                // that moment.
                files.ForEach(i => i.GetUrl = () => GetUrl((DownloadServer)server, i));
                return files;
            }
            return null;
        }

        /// <summary>
        /// Marker type passed as T for calls whose response body is not used.
        /// </summary>
        private class Void { }

        /// <summary>
        /// The checks run in order, so a server with several flags set is treated as VE. A VE link
        /// carries the server location and the user's token, while S3 and delivery servers use the
        /// file's own link. No flag at all gives "".
        /// </summary>
        protected string GetUrl(DownloadServer server, DownloadFile file)
        {
            if (server.UseVE)
            {
                return file.DownloadUrl(server.Location, _userService.Token, _configurationService);
            }
            else if (server.UseS3)
            {
                return file.DownloadUrl();
            }
            else if (server.UseDelivery)
            {
                return file.DownloadUrl();
            }
            return "";
        }
        #endregion
    }
}
