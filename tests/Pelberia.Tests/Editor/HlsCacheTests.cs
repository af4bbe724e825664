/*
 * Runs an HLS segment request through HLSCache against a local HTTP listener, and checks that the
 * second request for the same path is answered from the cache folder without reaching the server.
 */
using System.Net;
using System.Net.Sockets;
using Pelberia.VideoPlayer.Caching;

namespace Pelberia.Tests.Editor;

public class HlsCacheTests
{
    [Fact]
    public async Task A_segment_is_downloaded_once_and_then_served_from_the_cache_folder()
    {
        // The listener needs a fixed prefix, so a free loopback port is found first.
        var port = FreePort();
        using var server = new HttpListener();
        server.Prefixes.Add($"http://localhost:{port}/");
        server.Start();
        var requests = 0;
        // Answers every request with the same body and counts the requests, so the test can tell a
        // download from a cache hit.
        _ = Task.Run(async () =>
        {
            while (server.IsListening)
            {
                var context = await server.GetContextAsync();
                requests++;
                var body = "segment-bytes"u8.ToArray();
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });

        using var cache = new HLSCache();
        // A fresh folder for each run, so files from a previous run cannot produce a hit.
        cache.Start(Path.Combine(Path.GetTempPath(), "hlscache-test-" + Guid.NewGuid()));
        // The path, scheme, host and port name the segment on the test server.
        var first = await cache.Get(0, "/a1/hls/seg1.ts", "http", "localhost", port, null);
        var second = await cache.Get(0, "/a1/hls/seg1.ts", "http", "localhost", port, null);

        Assert.Equal(first.FilePath, second.FilePath);
        Assert.Equal("segment-bytes", File.ReadAllText(second.FilePath));
        Assert.Equal(1, requests);
        Assert.Equal(1, cache.CacheHitCounter);
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port; the listener is stopped straight away so
        // HttpListener can take the port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
