/*
 * Provides encoder-file and encoding-lifecycle calls against the operations service. Read calls go
 * through the inherited read-only base using the encoder-files UrlPath. Encoding start and
 * completion notices are sent under an encoding path directly off the base address. Segment number
 * and owner updates carry their value as query parameters on a POST with no body, while the upload
 * angle is sent in the body. Only GetFullGameEncodingInfos and GetVideoAngles accept a caller
 * token; every other call passes CancellationToken.None.
 */
using Pelberia.Api.Commands.Operations;
using LanvaLix.Operations;
using System.Threading.Tasks;
using System;
using LanvaLix;
using System.Collections.Generic;
using Pelberia.Client.Web.Transport;
using System.Linq;
using System.Threading;

namespace Pelberia.Client.Web.Operations;

public class EncoderFilesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : ReadOnlyCommands<EncoderFile>(webApiClient, uriBuilder), IEncoderFilesCommands
{
    private readonly IWebApiClient webApiClient = webApiClient;
    private readonly IWebClientSettings settings = settings;
    private readonly IUriBuilder uriBuilder = uriBuilder;

    protected override string UrlPath => this.settings.OperationsBaseAddress + "/encoder-files";

    public Task<Response<EncodeStartedResponse>> EncodingStarted(string jobId, string dataCenter)
    {
        // The segment order is encoding, encoding-started, then dataCenter before jobId, which is
        // the reverse of the parameter order. Swapping them would address a different path.
        var uri = this.uriBuilder.Create(this.settings.OperationsBaseAddress, "encoding", "encoding-started", dataCenter, jobId);
        return this.webApiClient.Get<Response<EncodeStartedResponse>>(uri, CancellationToken.None);
    }

    public Task<Response> EncodingCompleted(string jobId, EncodingEndArgs encodingEndArgs)
    {
        var uri = this.uriBuilder.Create(this.settings.OperationsBaseAddress, "encoding", "encoding-completed", jobId);
        return this.webApiClient.Post<EncodingEndArgs, Response>(uri, encodingEndArgs, CancellationToken.None);
    }

    public Task<IEnumerable<EncoderFile>> Search(uint? encoderFileId = null, uint? gameIid = null, string filename = null, string jobId = null)
    {
        // The request starts from the encoder-files path with an empty extra segment. Only the
        // filters that were supplied are added.
        var uri = uriBuilder.Create(this.UrlPath, "");

        var pars = new Dictionary<string, string>(3);
        if (encoderFileId.HasValue)
        {
            // A nullable number's ToString gives its decimal text, so 42 gives "42". The keys
            // gameiid and jobid are sent in lower case exactly as written.
            pars["encoderFileId"] = encoderFileId.ToString();
        }

        if (gameIid.HasValue)
        {
            pars["gameiid"] = gameIid.ToString();
        }

        if (filename != null)
        {
            pars["filename"] = filename;
        }

        if (jobId != null)
        {
            pars["jobid"] = jobId;
        }

        uri = uriBuilder.AppendQueryParameters(uri, pars.ToArray());

        return this.webApiClient.Get<IEnumerable<EncoderFile>>(uri, CancellationToken.None);
    }

    public Task UpdateEncoderSegmentNumber(uint encoderFileId, SegmentNumber segmentNumber)
    {
        var uri = this.uriBuilder.Create(this.UrlPath, encoderFileId.ToString(), "segment-number");

        // The dotted key is sent as written and carries only segmentNumber.Number. A null
        // segmentNumber throws before any request is made.
        var pars = new Dictionary<string, string>(1)
        {
            ["segmentNumber.Number"] = segmentNumber.Number.ToString(),
        };

        uri = this.uriBuilder.AppendQueryParameters(uri, pars.ToArray());

        return this.webApiClient.Post(uri, null, CancellationToken.None);
    }

    public Task UpdateEncoderUploadAngle(uint encoderFileId, uint uploadAngle)
    {
        var uri = this.uriBuilder.Create(this.UrlPath, encoderFileId.ToString(), "upload-angle");

        // Unlike the segment number and owner updates, the angle is sent as the POST body rather
        // than as a query parameter.
        return this.webApiClient.Post(uri, uploadAngle, CancellationToken.None);
    }

    public Task<Response> MoveEncoderFiles(MoveEncoderFilesRequest request)
    {
        var uri = this.uriBuilder.Create(this.UrlPath, "move");
        return this.webApiClient.Post<MoveEncoderFilesRequest, Response>(uri, request, CancellationToken.None);
    }

    public Task<IEnumerable<GameEncodingInfo>> GetFullGameEncodingInfos(string[] assetIds, CancellationToken cancellationToken = default)
    {
        var uri = UriBuilder.Create(this.UrlPath, "getfullgameencodinginfos");
        // The asset ids are sent as the POST body, and the caller's token is passed through.
        return this.webApiClient.Post<string[], IEnumerable<GameEncodingInfo>>(uri, assetIds, cancellationToken);
    }

    public Task UpdateEncoderFileOwner(uint encoderFileId, uint ownerId)
    {
        var uri = this.uriBuilder.Create(this.UrlPath, encoderFileId.ToString(), "owner");

        var pars = new Dictionary<string, string>(1)
        {
            ["ownerId"] = ownerId.ToString(),
        };

        uri = this.uriBuilder.AppendQueryParameters(uri, pars.ToArray());

        return this.webApiClient.Post(uri, null, CancellationToken.None);
    }

    public Task<PagedResponse<GameVideoAngleResult>> GetVideoAngles(List<uint> gameIds, int skip = 0, int take = 0, CancellationToken cancellationToken = default)
    {
        var uri = UriBuilder.Create(this.UrlPath, "get-video-angles");
        // Paging goes in the query string and the game ids go in the body. The default skip of 0
        // and take of 0 are still passed to the builder.
        uri = this.uriBuilder.AppendPagingParameters(uri, skip, take);
         return this.webApiClient.Post<List<uint>, PagedResponse<GameVideoAngleResult>>(uri, gameIds, cancellationToken);
    }
}
