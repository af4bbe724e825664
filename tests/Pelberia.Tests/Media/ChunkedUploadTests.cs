/*
 * Runs a real UploadManager against an HttpListener on a free local port that plays both the
 * upload API and the storage links. The listener task records what it receives in the shared
 * dictionaries and flags. The test reads them only after the upload's Completed task ends. Part
 * ids and storage keys are both built from a part's byte offset, so each confirmation can be
 * matched to its stored bytes.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Crc32C;
using Microsoft.Extensions.Logging.Abstractions;
using Pelberia.Asset.UploadService.Client;

namespace Pelberia.Tests.Media;

// The upload manager sends a long file in parts: each part's bytes go to its own storage link with
// their checksum, each stored part is confirmed with its ETag, and the file is completed with the
// checksum of the whole content. The upload service and the storage are a local HTTP listener here.
public class ChunkedUploadTests
{
    /// <summary>
    /// Sizes the file and predicts the part offsets, which are whole multiples of this value.
    /// </summary>
    private const int Megabyte = 1024 * 1024;

    [Fact]
    public async Task LongFileGoesUpInConfirmedPartsAndCompletesWithItsChecksum()
    {
        // Two and a half megabytes, so with 1 MB parts the file splits at offsets 0, 1 MB and 2
        // MB, and the last part is half a megabyte; the fixed seed keeps the content the same on
        // every run.
        var content = new byte[Megabyte * 5 / 2];
        new Random(7).NextBytes(content);
        var file = Path.Combine(Path.GetTempPath(), $"upload-{Guid.NewGuid():N}.mp4");
        await File.WriteAllBytesAsync(file, content);

        var port = FreePort();
        var root = $"http://localhost:{port}/";
        var stored = new ConcurrentDictionary<long, byte[]>();
        var confirmed = new ConcurrentDictionary<string, string>();
        // Written by the listener task and read only after Completed, once every request has been
        // answered.
        long? fileCrc = null;
        var uploadCompleted = false;

        using var listener = new HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is stopped when the test disposes it;
                // returning there ends the loop and the task.
                try { context = await listener.GetContextAsync(); }
                catch { return; }
                var path = context.Request.Url!.AbsolutePath;
                var body = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(body);
                string reply = "{}";
                // The storage route keeps each body under the offset in its path and answers with
                // an ETag built from that offset and a CRC32C header: the four checksum bytes go
                // high byte first and are base64-encoded, e.g. 0x01020304 becomes bytes 01 02 03
                // 04.
                if (path.StartsWith("/s3/"))
                {
                    stored[long.Parse(path[4..])] = body.ToArray();
                    var crc = Crc32CAlgorithm.Compute(body.ToArray());
                    context.Response.Headers["ETag"] = $"\"etag-{path[4..]}\"";
                    context.Response.Headers["x-amz-checksum-crc32c"] = Convert.ToBase64String(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
                    reply = "";
                }
                else if (path == "/api/v3/upload/u1/files")
                    reply = "{\"id\":\"f1\"}";
                else if (path == "/api/v3/upload/u1/files/f1/parts")
                {
                    // Answers a part request with id "p" plus its offset and a pre-signed link
                    // back to /s3/ plus that offset. The part-confirmation route finds the id at
                    // split index 8: /api/v3/upload/u1/files/f1/parts/p0/complete split on '/'
                    // starts with an empty entry, so index 8 is p0.
                    var offset = JsonDocument.Parse(body.ToArray()).RootElement.GetProperty("offset").GetInt64();
                    reply = $"{{\"id\":\"p{offset}\",\"preSignedUrl\":\"{root}s3/{offset}\"}}";
                }
                else if (path.EndsWith("/complete") && path.Contains("/parts/"))
                    confirmed[path.Split('/')[8]] = JsonDocument.Parse(body.ToArray()).RootElement.GetProperty("s3PartEtag").GetString()!;
                else if (path == "/api/v3/upload/u1/files/f1/complete")
                    fileCrc = JsonDocument.Parse(body.ToArray()).RootElement.GetProperty("crc").GetInt64();
                else if (path == "/api/v3/upload/u1/complete")
                    uploadCompleted = true;
                // Every route, the storage one with its empty reply too, answers as JSON and
                // closes the response so the client's request ends.
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });

        // Chunk size and multipart threshold of 1 MB put the 2.5 MB file over the threshold, so it
        // is sent in parts.
        var options = new UploadManagerOptions { SaveUploadDefinitions = false, MultipartChunkSizeMb = 1, MultipartThresholdMb = 1 };
        options.UploadApi.Url = root;
        using var manager = new UploadManager(options, NullLogger<UploadManager>.Instance);
        try
        {
            // Create only sets the upload up; Start begins sending. The 60-second cap on Completed
            // turns a stuck upload into a failed test instead of a hung run.
            var upload = await manager.Create(new UploadConfiguration { UploadId = "u1" }.AddFile(file, "clip.mp4"));
            upload.Start();
            await upload.Completed.WaitAsync(TimeSpan.FromSeconds(60));

            Assert.Equal(new long[] { 0, Megabyte, 2 * Megabyte }, stored.Keys.Order());
            // Joining the stored bodies in offset order must give back the original bytes, so no
            // part was lost, repeated or cut.
            Assert.Equal(content, stored.OrderBy(p => p.Key).SelectMany(p => p.Value).ToArray());
            Assert.Equal(new[] { "p0", $"p{Megabyte}", $"p{2 * Megabyte}" }, confirmed.Keys.Order());
            // Dropping the leading "p" from a part id gives its offset, so each part must be
            // confirmed with the ETag the storage returned for that very part.
            Assert.All(confirmed, c => Assert.Equal($"etag-{c.Key[1..]}", c.Value));
            // Crc32CAlgorithm.Compute returns a uint, while the JSON body carried the file
            // checksum as a 64-bit number; the cast compares them as the same value.
            Assert.Equal(Crc32CAlgorithm.Compute(content), (uint)fileCrc!.Value);
            Assert.True(uploadCompleted);
        }
        finally
        {
            // Removes the temporary file even when an assertion fails.
            File.Delete(file);
        }
    }

    /// <summary>
    /// Lets the OS choose a free loopback port by binding port 0, then releases it for the
    /// HttpListener.
    /// </summary>
    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
