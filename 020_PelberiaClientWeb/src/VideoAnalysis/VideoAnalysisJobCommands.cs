/*
 * Drives the video analysis job lifecycle from an agent's side. It claims the next job, lists
 * hanging jobs, counts waiting jobs, and reports start, recovery, completed prediction, errors,
 * failure and liveness. Read operations come from ReadOnlyCommands, pointed at the jobs path
 * through the UrlPath override. State changes are PUT requests whose parameters are written into
 * the path segment text, and every call here passes CancellationToken.None, so callers cannot
 * cancel them.
 */
using Pelberia.Api.Commands.VideoAnalysis;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.VideoAnalysis;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.VideoAnalysis;

public class VideoAnalysisJobCommands: ReadOnlyCommands<VideoAnalysisJob>, IVideoAnalysisJobCommands
{
	/// <summary>
	/// The base class receives the client and URI builder, and this class also keeps its own
	/// references to them and to settings.
	/// </summary>
	public VideoAnalysisJobCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder):base(webApiClient, uriBuilder) 
	{
		this.webApiClient = webApiClient;
		this.settings = settings;
		this.uriBuilder = uriBuilder;
	}

	private readonly IWebApiClient webApiClient;
	private readonly IWebClientSettings settings;
	private readonly IUriBuilder uriBuilder;
	/// <summary>
	/// The path is recomputed from settings each time it is read.
	/// </summary>
	protected override string UrlPath => this.settings.VideoAnalysisBaseAddress + "/jobs";

	public Task<Response<VideoAnalysisJob>> TryClaimAndGetNextJob(string agentId)
	{
		// Only null is rejected, so an empty agentId is still sent.
		if (agentId == null) {
			throw new System.ArgumentNullException(nameof (agentId));
		}
		var queryParams = new Dictionary<string, string> { {
				"agentId",
				agentId
			} };
		// For agentId "a1" this builds "B/jobs/next?agentId=a1", where B is the video analysis
		// base address.
		var path = this.uriBuilder.Create(this.UrlPath, ["next"]);
		var uri = this.uriBuilder.AppendQueryParameters(path, [.. queryParams]);
		return this.webApiClient.Get<Response<VideoAnalysisJob>>(uri, CancellationToken.None);
	}

	public Task<Response<VideoAnalysisJob[]>> GetHangingJobs()
	{
		var path = uriBuilder.Create(UrlPath, "hangingjobs");
		return webApiClient.Get<Response<VideoAnalysisJob[]>>(path, CancellationToken.None);
	}

	public Task<Response<WaitingJobsCount>> GetWaitingJobsCount()
	{
		var path = uriBuilder.Create(UrlPath, "waitingjobscount");
		return webApiClient.Get<Response<WaitingJobsCount>>(path, CancellationToken.None);
	}

	public Task<Response> StartJob(string jobId, string agentId)
	{
		// Only jobId is checked. A null agentId leaves "agentId=" empty.
		if (string.IsNullOrEmpty(jobId))
			throw new System.ArgumentNullException(nameof (jobId));
		var path = this.uriBuilder.Create(this.UrlPath, [jobId + "/start?agentId=" + agentId]);
		// string.Empty goes through the serializer, so the body is the JSON empty string, two
		// quote characters, not an empty body.
		return this.webApiClient.Put<string, Response>(path, string.Empty, CancellationToken.None);
	}

	public Task<Response> RecoverJob(string jobId)
	{
		if (string.IsNullOrEmpty(jobId))
			throw new System.ArgumentNullException(nameof (jobId));
		var path = this.uriBuilder.Create(this.UrlPath, [string.Format("{0}/recover", jobId)]);
		return this.webApiClient.Put<string, Response>(path, string.Empty, CancellationToken.None);
	}
  
    /// <summary>
    /// count is sent as the eventCount query value.
    /// </summary>
    public Task<Response> CompletePrediction(string jobId, string agentId, int count)
	{
		if (string.IsNullOrEmpty(jobId))
			throw new System.ArgumentNullException(nameof (jobId));
		var path = this.uriBuilder.Create(this.UrlPath, [string.Format("{0}/complete-prediction?agentId={1}&eventCount={2}", jobId, agentId, count)]);
		return this.webApiClient.Put<string, Response>(path, string.Empty, CancellationToken.None);
	}

	public Task<Response> Error(string jobId, string agentId, string message, bool fatal)
	{
		if (string.IsNullOrEmpty(jobId))
			throw new System.ArgumentNullException(nameof (jobId));
		// Escaping keeps characters such as "&" or spaces in the message from splitting the query,
		// so "a b&c" becomes "a%20b%26c". fatal is written as "True" or "False".
		var escapedMessage = message == null ? null : System.Uri.EscapeDataString(message);
		var path = this.uriBuilder.Create(this.UrlPath, [string.Format("{0}/error?agentId={1}&message={2}&fatal={3}", jobId, agentId, escapedMessage, fatal)]);
		return this.webApiClient.Put<string, Response>(path, string.Empty, CancellationToken.None);
	}

	public Task<Response> FailJob(string jobId, string agentId, string errorMessage = null, string errorStackTrace = null)
	{
		if (string.IsNullOrEmpty(jobId))
			throw new System.ArgumentNullException(nameof (jobId));
		// Each optional part is added only when it is not null, and is escaped before being
		// appended.
		var path = this.uriBuilder.Create(this.UrlPath, [jobId + "/fail?agentId=" + agentId
			+ (errorMessage == null ? string.Empty : "&errorMessage=" + System.Uri.EscapeDataString(errorMessage))
			+ (errorStackTrace == null ? string.Empty : "&errorStackTrace=" + System.Uri.EscapeDataString(errorStackTrace))]);
		return this.webApiClient.Put<string, Response>(path, string.Empty, CancellationToken.None);
	}

	public Task<Response> MarkJobAlive(string jobId, string agentId)
	{
		if (string.IsNullOrEmpty(jobId))
			throw new System.ArgumentNullException(nameof (jobId));
		var path = this.uriBuilder.Create(this.UrlPath, [jobId + "/alive?agentId=" + agentId]);
		return this.webApiClient.Put<string, Response>(path, string.Empty, CancellationToken.None);
	}
}
