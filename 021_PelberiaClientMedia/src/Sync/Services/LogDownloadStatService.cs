/*
 * Writes CDN download statistics as structured Serilog information events rather than sending them
 * anywhere. A single stat becomes one event with a file count of 1. A list is grouped and logged
 * as one event per group. Both methods finish synchronously and return completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Asset.DownloadClient.CdnStat;

namespace Pelberia.Client.Media.Sync.Services;

public class LogDownloadStatService : ILogDownloadStatService
{
    /// <summary>
    /// The placeholders are filled by position, so the argument order in both Log.Information calls
    /// must follow this template.
    /// </summary>
    private const string LogMessage_CDNStats = "CDN Stats for {Uri}: Host = {CDNStatsHost}, MediaType = {CDNStatsMediaType}, Network = {CDNStatsNetwork}, IsRedirect = {CDNStatsIsRedirect}, IsCacheHit = {CDNStatsIsCacheHit}, TotalFiles = {CDNStatsTotalFiles}, TotalBytes = {CDNStatsTotalBytes}, AverageResponseRedirectTime = {CDNStatsAverageResponseRedirectTime}, AverageResponseHeaderTime = {CDNStatsAverageResponseHeaderTime}, AverageDownloadBandwidth = {CDNStatsAverageDownloadBandwidth}";

    public Task Send(DownloadStat stat)
    {
        Log.Information(LogMessage_CDNStats, stat.Url, stat.Host, stat.MediaType, stat.Network, stat.IsRedirect, stat.IsCacheHit, 1, stat.Bytes, stat.AverageResponseRedirectTimeMs, stat.AverageResponseHeaderTimeMs, stat.AverageDownloadBandwidth);

        return Task.CompletedTask;
    }

    public Task Send(string url, List<DownloadStat> segmentsStat)
    {
        // Segments that share host, network, media type, redirect flag and cache-hit flag are
        // merged: for example, two cache-hit segments of 100 and 300 bytes from one host log Count
        // 2 and Bytes 400 with averaged timings. An empty list logs nothing.
        var grouped = segmentsStat
                .GroupBy(s => new { s.Host, s.Network, s.MediaType, s.IsRedirect, s.IsCacheHit })
                .Select(group => new
                {
                    Group      = group.Key,
                    Count      = group.Count(),
                    Bytes      = group.Sum(s => s.Bytes),
                    AverageResponseRedirectTimeMs = group.Average(s => s.AverageResponseRedirectTimeMs),
                    AverageResponseHeaderTimeMs = group.Average(s => s.AverageResponseHeaderTimeMs),
                    AverageDownloadBandwidth = group.Average(s => s.AverageDownloadBandwidth)
                })
                .ToList();

        foreach (var f in grouped)
        {
            Log.Information(LogMessage_CDNStats, url, f.Group.Host, f.Group.MediaType, f.Group.Network, f.Group.IsRedirect, f.Group.IsCacheHit, f.Count, f.Bytes, f.AverageResponseRedirectTimeMs, f.AverageResponseHeaderTimeMs, f.AverageDownloadBandwidth);
        }

        return Task.CompletedTask;
    }	
}
