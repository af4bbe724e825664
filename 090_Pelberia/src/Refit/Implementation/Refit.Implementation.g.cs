#pragma warning disable
#nullable enable
namespace Refit.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reflection;
    using System.Runtime.ExceptionServices;

    #nullable enable
    [ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::Pelberia.Video.Express.ClientRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static class Generated
    {
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::Pelberia.Video.Express.ClientRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class PelberiaVideoExpressClientIVideoExpressApiService : global::Pelberia.Video.Express.Client.IVideoExpressApiService

        {
            
            /// <inheritdoc />
            public HttpClient Client { get; }
            readonly IRequestBuilder requestBuilder;
            
            /// <inheritdoc />
            public PelberiaVideoExpressClientIVideoExpressApiService(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }
            static readonly Type[] ______typeParameters = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.SeasonLeague>> GetSeasons(uint sportTypeId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { sportTypeId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetSeasons", ______typeParameters);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.SeasonLeague>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(uint), typeof(uint), typeof(bool), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.Team>> GetTeams(uint leagueId, uint seasonId, bool forDownload, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { leagueId, seasonId, forDownload, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTeams", ______typeParameters0);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Team>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters1 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.CustomerConfig> GetConfig(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetConfig", ______typeParameters1);
                var ______task = (Task<global::Pelberia.Video.Express.Models.CustomerConfig>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters2 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.Customer> GetMe(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetMe", ______typeParameters2);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Customer>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters3 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateDownload), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.Download> CreateDownload(global::Pelberia.Video.Express.Models.CreateDownload request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateDownload", ______typeParameters3);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Download>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters4 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.Download>> GetDownloads(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDownloads", ______typeParameters4);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Download>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters5 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.Download> GetDownload(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDownload", ______typeParameters5);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Download>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters6 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.DownloadFile>> GetDownloadFiles(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDownloadFiles", ______typeParameters6);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.DownloadFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters7 = new Type[] { typeof(uint), typeof(global::Pelberia.Video.Express.Models.UpdateDownload), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task UpdateDownload(uint downloadId, global::Pelberia.Video.Express.Models.UpdateDownload request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDownload", ______typeParameters7);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters8 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.DownloadStatusUpdate> UpdateDownloadStatus(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDownloadStatus", ______typeParameters8);
                var ______task = (Task<global::Pelberia.Video.Express.Models.DownloadStatusUpdate>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters9 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task DeleteDownload(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteDownload", ______typeParameters9);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters10 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateFilmExchangeInvite), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite> CreateFilmExchangeInvite(global::Pelberia.Video.Express.Models.CreateFilmExchangeInvite request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateFilmExchangeInvite", ______typeParameters10);
                var ______task = (Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters11 = new Type[] { typeof(global::Pelberia.Video.Express.Models.LinkFilmExchangeInviteRequest), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task LinkFilmExchangeInvite(global::Pelberia.Video.Express.Models.LinkFilmExchangeInviteRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LinkFilmExchangeInvite", ______typeParameters11);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters12 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateFilmExchangeAccount), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task CreateFilmExchangeAccount(global::Pelberia.Video.Express.Models.CreateFilmExchangeAccount request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateFilmExchangeAccount", ______typeParameters12);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters13 = new Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite> GetFilmExchangeInvite(string accessCode, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { accessCode, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilmExchangeInvite", ______typeParameters13);
                var ______task = (Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters14 = new Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.League>> GetFilmExchangeLeagues(string accessCode, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { accessCode, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilmExchangeLeagues", ______typeParameters14);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.League>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters15 = new Type[] { typeof(string), typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.Team>> GetFilmExchangeTeams(string accessCode, uint leagueId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { accessCode, leagueId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilmExchangeTeams", ______typeParameters15);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Team>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters16 = new Type[] { typeof(uint), typeof(uint), typeof(uint), typeof(bool), typeof(bool), typeof(bool), typeof(bool), typeof(bool), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.Game>> GetGames(uint leagueId, uint seasonId, uint teamId, bool includeAngleUploadProgress, bool includeAngleUploadProgressFromLinkedGames, bool includeGameTrackerWorkflowFlags, bool includeBoxScoreUploadJobIds, bool includeAngleUploadProgressFromEncodedVideo, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { leagueId, seasonId, teamId, includeAngleUploadProgress, includeAngleUploadProgressFromLinkedGames, includeGameTrackerWorkflowFlags, includeBoxScoreUploadJobIds, includeAngleUploadProgressFromEncodedVideo, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetGames", ______typeParameters16);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Game>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters17 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.GameRawUpload>> GetGameRawUploads(uint gameId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { gameId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetGameRawUploads", ______typeParameters17);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.GameRawUpload>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters18 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.GameRawVideoFile>> GetGameRawVideoFiles(uint gameId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { gameId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetGameRawVideoFiles", ______typeParameters18);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.GameRawVideoFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters19 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateUpload), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.Upload> CreateUpload(global::Pelberia.Video.Express.Models.CreateUpload request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUpload", ______typeParameters19);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Upload>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters20 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.Upload>> GetUploads(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUploads", ______typeParameters20);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Upload>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters21 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.Upload> GetUpload(uint uploadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUpload", ______typeParameters21);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Upload>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters22 = new Type[] { typeof(uint), typeof(global::Pelberia.Video.Express.Models.UpdateUpload), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task UpdateUpload(uint uploadId, global::Pelberia.Video.Express.Models.UpdateUpload upload, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, upload, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateUpload", ______typeParameters22);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters23 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task DeleteUpload(uint uploadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteUpload", ______typeParameters23);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters24 = new Type[] { typeof(List<uint>), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.UploadJobFile>> GetUploadJobsFiles(List<uint> uploadJobsIds, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadJobsIds, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUploadJobsFiles", ______typeParameters24);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.UploadJobFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters25 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.NonGameUpload>> GetNonGameUploads(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetNonGameUploads", ______typeParameters25);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.NonGameUpload>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters26 = new Type[] { typeof(uint), typeof(global::Pelberia.Video.Express.Models.CreateUploadFile), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<global::Pelberia.Video.Express.Models.UploadFile> CreateUploadFile(uint uploadId, global::Pelberia.Video.Express.Models.CreateUploadFile file, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, file, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUploadFile", ______typeParameters26);
                var ______task = (Task<global::Pelberia.Video.Express.Models.UploadFile>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters27 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task<List<global::Pelberia.Video.Express.Models.UploadFile>> GetUploadFiles(uint uploadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUploadFiles", ______typeParameters27);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.UploadFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters28 = new Type[] { typeof(uint), typeof(uint), typeof(global::Pelberia.Video.Express.Models.UpdateUploadFile), typeof(global::System.Threading.CancellationToken) };
            
            /// <inheritdoc />
            public async Task UpdateUploadFile(uint uploadId, uint uploadFileId, global::Pelberia.Video.Express.Models.UpdateUploadFile file, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, uploadFileId, file, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateUploadFile", ______typeParameters28);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters29 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.SeasonLeague>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetSeasons(uint sportTypeId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { sportTypeId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetSeasons", ______typeParameters29);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.SeasonLeague>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters30 = new Type[] { typeof(uint), typeof(uint), typeof(bool), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.Team>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetTeams(uint leagueId, uint seasonId, bool forDownload, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { leagueId, seasonId, forDownload, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTeams", ______typeParameters30);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Team>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters31 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.CustomerConfig> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetConfig(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetConfig", ______typeParameters31);
                var ______task = (Task<global::Pelberia.Video.Express.Models.CustomerConfig>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters32 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.Customer> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetMe(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetMe", ______typeParameters32);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Customer>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters33 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateDownload), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.Download> global::Pelberia.Video.Express.Client.IVideoExpressApiService.CreateDownload(global::Pelberia.Video.Express.Models.CreateDownload request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateDownload", ______typeParameters33);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Download>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters34 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.Download>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetDownloads(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDownloads", ______typeParameters34);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Download>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters35 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.Download> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetDownload(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDownload", ______typeParameters35);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Download>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters36 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.DownloadFile>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetDownloadFiles(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDownloadFiles", ______typeParameters36);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.DownloadFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters37 = new Type[] { typeof(uint), typeof(global::Pelberia.Video.Express.Models.UpdateDownload), typeof(global::System.Threading.CancellationToken) };
            
            async Task global::Pelberia.Video.Express.Client.IVideoExpressApiService.UpdateDownload(uint downloadId, global::Pelberia.Video.Express.Models.UpdateDownload request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDownload", ______typeParameters37);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters38 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.DownloadStatusUpdate> global::Pelberia.Video.Express.Client.IVideoExpressApiService.UpdateDownloadStatus(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDownloadStatus", ______typeParameters38);
                var ______task = (Task<global::Pelberia.Video.Express.Models.DownloadStatusUpdate>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters39 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task global::Pelberia.Video.Express.Client.IVideoExpressApiService.DeleteDownload(uint downloadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { downloadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteDownload", ______typeParameters39);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters40 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateFilmExchangeInvite), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite> global::Pelberia.Video.Express.Client.IVideoExpressApiService.CreateFilmExchangeInvite(global::Pelberia.Video.Express.Models.CreateFilmExchangeInvite request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateFilmExchangeInvite", ______typeParameters40);
                var ______task = (Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters41 = new Type[] { typeof(global::Pelberia.Video.Express.Models.LinkFilmExchangeInviteRequest), typeof(global::System.Threading.CancellationToken) };
            
            async Task global::Pelberia.Video.Express.Client.IVideoExpressApiService.LinkFilmExchangeInvite(global::Pelberia.Video.Express.Models.LinkFilmExchangeInviteRequest request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LinkFilmExchangeInvite", ______typeParameters41);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters42 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateFilmExchangeAccount), typeof(global::System.Threading.CancellationToken) };
            
            async Task global::Pelberia.Video.Express.Client.IVideoExpressApiService.CreateFilmExchangeAccount(global::Pelberia.Video.Express.Models.CreateFilmExchangeAccount request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateFilmExchangeAccount", ______typeParameters42);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters43 = new Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetFilmExchangeInvite(string accessCode, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { accessCode, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilmExchangeInvite", ______typeParameters43);
                var ______task = (Task<global::Pelberia.Video.Express.Models.FilmExchangeInvite>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters44 = new Type[] { typeof(string), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.League>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetFilmExchangeLeagues(string accessCode, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { accessCode, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilmExchangeLeagues", ______typeParameters44);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.League>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters45 = new Type[] { typeof(string), typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.Team>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetFilmExchangeTeams(string accessCode, uint leagueId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { accessCode, leagueId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetFilmExchangeTeams", ______typeParameters45);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Team>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters46 = new Type[] { typeof(uint), typeof(uint), typeof(uint), typeof(bool), typeof(bool), typeof(bool), typeof(bool), typeof(bool), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.Game>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetGames(uint leagueId, uint seasonId, uint teamId, bool includeAngleUploadProgress, bool includeAngleUploadProgressFromLinkedGames, bool includeGameTrackerWorkflowFlags, bool includeBoxScoreUploadJobIds, bool includeAngleUploadProgressFromEncodedVideo, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { leagueId, seasonId, teamId, includeAngleUploadProgress, includeAngleUploadProgressFromLinkedGames, includeGameTrackerWorkflowFlags, includeBoxScoreUploadJobIds, includeAngleUploadProgressFromEncodedVideo, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetGames", ______typeParameters46);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Game>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters47 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.GameRawUpload>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetGameRawUploads(uint gameId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { gameId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetGameRawUploads", ______typeParameters47);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.GameRawUpload>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters48 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.GameRawVideoFile>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetGameRawVideoFiles(uint gameId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { gameId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetGameRawVideoFiles", ______typeParameters48);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.GameRawVideoFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters49 = new Type[] { typeof(global::Pelberia.Video.Express.Models.CreateUpload), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.Upload> global::Pelberia.Video.Express.Client.IVideoExpressApiService.CreateUpload(global::Pelberia.Video.Express.Models.CreateUpload request, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { request, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUpload", ______typeParameters49);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Upload>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters50 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.Upload>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetUploads(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUploads", ______typeParameters50);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.Upload>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters51 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.Upload> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetUpload(uint uploadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUpload", ______typeParameters51);
                var ______task = (Task<global::Pelberia.Video.Express.Models.Upload>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters52 = new Type[] { typeof(uint), typeof(global::Pelberia.Video.Express.Models.UpdateUpload), typeof(global::System.Threading.CancellationToken) };
            
            async Task global::Pelberia.Video.Express.Client.IVideoExpressApiService.UpdateUpload(uint uploadId, global::Pelberia.Video.Express.Models.UpdateUpload upload, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, upload, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateUpload", ______typeParameters52);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters53 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task global::Pelberia.Video.Express.Client.IVideoExpressApiService.DeleteUpload(uint uploadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DeleteUpload", ______typeParameters53);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters54 = new Type[] { typeof(List<uint>), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.UploadJobFile>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetUploadJobsFiles(List<uint> uploadJobsIds, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadJobsIds, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUploadJobsFiles", ______typeParameters54);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.UploadJobFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters55 = new Type[] { typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.NonGameUpload>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetNonGameUploads(global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetNonGameUploads", ______typeParameters55);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.NonGameUpload>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters56 = new Type[] { typeof(uint), typeof(global::Pelberia.Video.Express.Models.CreateUploadFile), typeof(global::System.Threading.CancellationToken) };
            
            async Task<global::Pelberia.Video.Express.Models.UploadFile> global::Pelberia.Video.Express.Client.IVideoExpressApiService.CreateUploadFile(uint uploadId, global::Pelberia.Video.Express.Models.CreateUploadFile file, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, file, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateUploadFile", ______typeParameters56);
                var ______task = (Task<global::Pelberia.Video.Express.Models.UploadFile>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters57 = new Type[] { typeof(uint), typeof(global::System.Threading.CancellationToken) };
            
            async Task<List<global::Pelberia.Video.Express.Models.UploadFile>> global::Pelberia.Video.Express.Client.IVideoExpressApiService.GetUploadFiles(uint uploadId, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUploadFiles", ______typeParameters57);
                var ______task = (Task<List<global::Pelberia.Video.Express.Models.UploadFile>>)______func(Client, ______arguments);
                
                return await ______task.ConfigureAwait(false);
            }
            static readonly Type[] ______typeParameters58 = new Type[] { typeof(uint), typeof(uint), typeof(global::Pelberia.Video.Express.Models.UpdateUploadFile), typeof(global::System.Threading.CancellationToken) };
            
            async Task global::Pelberia.Video.Express.Client.IVideoExpressApiService.UpdateUploadFile(uint uploadId, uint uploadFileId, global::Pelberia.Video.Express.Models.UpdateUploadFile file, global::System.Threading.CancellationToken cancellationToken)
            {
                var ______arguments = new object[] { uploadId, uploadFileId, file, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateUploadFile", ______typeParameters58);
                var ______task = (Task)______func(Client, ______arguments);
                
                await ______task.ConfigureAwait(false);
            }
        }
    }
}
#pragma warning restore
