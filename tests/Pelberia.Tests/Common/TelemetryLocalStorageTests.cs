/*
 * Checks HttpLocalStorageProvider's disk queue of telemetry requests in a fresh temp folder.
 * Requests come back in the order stored, and a loaded request is offered again until its bookmark
 * is committed. Committing the last one leaves nothing to load. The second test shows that a GET
 * stored without a body reads back and still lets the request behind it through.
 */
using System.Net.Http;
using Pelberia.Infrastructure.Telemetry;

namespace Pelberia.Tests.Common;

public class TelemetryLocalStorageTests
{
    [Fact]
    public async Task Stored_requests_come_back_in_order_one_per_committed_bookmark()
    {
        // A new folder per test keeps tests and runs from seeing each other's queues.
        var dir = Path.Combine(Path.GetTempPath(), "tele-" + Guid.NewGuid().ToString("N"));
        try
        {
            var storage = new HttpLocalStorageProvider(dir, "https://telemetry.example", new TelemetryFileSystem());
            foreach (var path in new[] { "/v1/logs", "/v1/traces" })
                await storage.StoreRequestAsync(await HttpRequestStorageData.CreateAsync(
                    new HttpRequestMessage(HttpMethod.Post, "https://telemetry.example" + path) { Content = new StringContent("{}") }));

            var first = await storage.LoadRequestAsync();
            Assert.Equal("/v1/logs", first!.Value.request.RequestUri!.AbsolutePath);
            // Not committed: the same request is offered again.
            Assert.Equal("/v1/logs", (await storage.LoadRequestAsync())!.Value.request.RequestUri!.AbsolutePath);

            // Committing the loaded request's bookmark moves the queue past it, so /v1/traces
            // comes next.
            await storage.CommitBookmarkAsync(first.Value.newBookmark);
            var second = await storage.LoadRequestAsync();
            Assert.Equal("/v1/traces", second!.Value.request.RequestUri!.AbsolutePath);

            await storage.CommitBookmarkAsync(second.Value.newBookmark);
            // After the last commit the load returns null.
            Assert.Null(await storage.LoadRequestAsync());
        }
        finally
        {
            // Recursive delete removes the stored request files with the folder; it is skipped if
            // the folder was never made.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task A_stored_request_without_body_is_resent_and_keeps_the_rest_of_the_queue()
    {
        var dir = Path.Combine(Path.GetTempPath(), "tele-" + Guid.NewGuid().ToString("N"));
        try
        {
            var storage = new HttpLocalStorageProvider(dir, "https://telemetry.example", new TelemetryFileSystem());
            // A GET without content, so the stored entry has no body.
            await storage.StoreRequestAsync(await HttpRequestStorageData.CreateAsync(
                new HttpRequestMessage(HttpMethod.Get, "https://telemetry.example/v1/ping")));
            await storage.StoreRequestAsync(await HttpRequestStorageData.CreateAsync(
                new HttpRequestMessage(HttpMethod.Post, "https://telemetry.example/v1/logs") { Content = new StringContent("{}") }));

            var first = await storage.LoadRequestAsync();
            Assert.Equal("/v1/ping", first!.Value.request.RequestUri!.AbsolutePath);

            await storage.CommitBookmarkAsync(first.Value.newBookmark);
            // The POST stored after the bodiless GET is still offered once the GET is committed.
            Assert.Equal("/v1/logs", (await storage.LoadRequestAsync())!.Value.request.RequestUri!.AbsolutePath);
        }
        finally
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }
}
