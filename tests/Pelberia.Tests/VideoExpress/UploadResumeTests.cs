/*
 * A local HttpListener stands in for both the upload service API and the storage endpoint that its
 * pre-signed part URLs point at, and UploadProcess runs a job against it to check that a multipart
 * upload resumes. The server task answers the session lookup with one finished part and hands out
 * a part URL for each part the client asks for. It stores each part body by its offset and records
 * the file checksum and the upload's completion. Those three values are written by the server task
 * and checked by the test once Upload has returned.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Crc32C;
using Microsoft.Extensions.Logging.Abstractions;
using Pelberia.Asset.UploadService.Client;
using Pelberia.Video.Express.Client;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Services;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.VideoExpress;

public class UploadResumeTests
{
    /// <summary>
    /// One MiB is both the part size the options ask for and the s3PartSize the session reports, so
    /// the 2.5 MiB file splits into parts at offsets 0, 1 MiB and 2 MiB, the last one half a MiB
    /// long.
    /// </summary>
    private const int Megabyte = 1024 * 1024;

    // An upload interrupted by the program's end goes on at the next start as the home screen
    // continues it (the job rebuilt from the listed upload with its upload service session): the
    // session's finished part is not sent again, the other parts are, the file is completed with the
    // checksum of its whole content, and the VideoExpress upload is reported complete.
    [Fact]
    public async Task An_interrupted_upload_goes_on_from_its_last_finished_part()
    {
        var content = new byte[Megabyte * 5 / 2];
        // Seed 11 makes the content, and so its CRC-32C, the same on every run.
        new Random(11).NextBytes(content);
        var file = Path.Combine(Path.GetTempPath(), $"resume-{Guid.NewGuid():N}.mp4");
        await File.WriteAllBytesAsync(file, content);

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var root = $"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var stored = new ConcurrentDictionary<long, byte[]>();
        long? fileCrc = null;
        var completed = false;
        using var listener = new HttpListener();
        listener.Prefixes.Add(root);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Once the listener is disposed at the end of the test, waiting for a request
                // throws, and the catch ends the loop.
                try { context = await listener.GetContextAsync(); }
                catch { return; }
                var path = context.Request.Url!.AbsolutePath;
                var body = new MemoryStream();
                // The body is read in full first, because the part handler stores it and the JSON
                // handlers parse it.
                await context.Request.InputStream.CopyToAsync(body);
                var reply = "{}";
                if (path == "/api/v3/upload/u1" && context.Request.HttpMethod == "GET")
                    // The session as the first run left it: the file's first part is stored.
                    reply = $$"""
                        {"id":"u1","uploadType":"videoExpress","status":"inProgress","uploadJobId":41,"files":[
                         {"id":"f1","relativeFilePath":"41/7","length":{{content.Length}},"status":"inProgress","multipart":true,
                          "s3PartSize":{{Megabyte}},"parts":[{"id":"p0","status":"finished","offset":0,"length":{{Megabyte}}}]}]}
                        """;
                else if (path.StartsWith("/s3/"))
                {
                    // The path after "/s3/" is the part's offset, so stored maps each offset to
                    // the bytes sent for it.
                    stored[long.Parse(path[4..])] = body.ToArray();
                    var crc = Crc32CAlgorithm.Compute(body.ToArray());
                    context.Response.Headers["ETag"] = $"\"etag-{path[4..]}\"";
                    // The CRC-32C goes back as its four bytes, high byte first, base64 encoded, in
                    // the x-amz-checksum-crc32c header.
                    context.Response.Headers["x-amz-checksum-crc32c"] = Convert.ToBase64String(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
                    reply = "";
                }
                else if (path == "/api/v3/upload/u1/files/f1/parts")
                {
                    // The URL handed back embeds the requested offset, so the following PUT is
                    // stored under that offset. For example, offset 1048576 gives id p1048576 and
                    // the URL root + "s3/1048576".
                    var offset = JsonDocument.Parse(body.ToArray()).RootElement.GetProperty("offset").GetInt64();
                    reply = $"{{\"id\":\"p{offset}\",\"preSignedUrl\":\"{root}s3/{offset}\"}}";
                }
                else if (path == "/api/v3/upload/u1/files/f1/complete")
                    fileCrc = JsonDocument.Parse(body.ToArray()).RootElement.GetProperty("crc").GetInt64();
                else if (path == "/api/v3/upload/u1/complete")
                    completed = true;
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        });

        // A threshold and chunk size of 1 MB make the 2.5 MB file go multipart in parts as large
        // as the session's s3PartSize.
        var options = new UploadManagerOptions { SaveUploadDefinitions = false, MultipartChunkSizeMb = 1, MultipartThresholdMb = 1 };
        options.UploadApi.Url = root;
        using var manager = new UploadManager(options, NullLogger<UploadManager>.Instance);
        var api = Fake<IVideoExpressApiService>(out var apiCalls);
        var configuration = Fake<IConfigurationService>(out _, (m, _) => m.Name == "get_UploadStatusUpdateInterval" ? TimeSpan.FromMilliseconds(100) : null);
        var files = new DiskFileService();
        // UploadId "u1" and UploadJobID 41 match the session the server returns. OriginalFile and
        // RippedFile are both the temp file.
        var job = new UploadItem { UploadJobID = 41, UploadId = "u1", Location = "aws:us-east-1", Path = "customers/1/uploads/41" }.ToUploadJob();
        job.FileJobs = new List<UploadFileJob>
        {
            new() { Parent = job, UploadFileID = 7, OriginalFile = files.GetFile(file), RippedFile = files.GetFile(file), SafeFileName = "clip.mp4", BytesFileSize = content.Length },
        };
        try
        {
            // WaitAsync caps the wait at 60 seconds, so a stalled upload fails the test instead of
            // hanging it.
            Assert.True(await new UploadProcess(manager, api, configuration).Upload(job, _ => { }).WaitAsync(TimeSpan.FromSeconds(60)));

            // Only offsets 1 MiB and 2 MiB arrive, because the session lists the part at 0 as
            // finished.
            Assert.Equal(new long[] { Megabyte, 2 * Megabyte }, stored.Keys.Order());
            // Joined in offset order, the sent bytes are exactly the content after the first MiB,
            // 1.5 MiB in all.
            Assert.Equal(content[Megabyte..], stored.OrderBy(p => p.Key).SelectMany(p => p.Value).ToArray());
            // The checksum sent at the file's completion covers all 2.5 MiB, including the part
            // that was skipped. The JSON long is cast to uint for the comparison.
            Assert.Equal(Crc32CAlgorithm.Compute(content), (uint)fileCrc!.Value);
            Assert.True(completed);
            // The VideoExpress side must have had an UpdateUpload call whose second argument has
            // Complete set.
            Assert.Contains(apiCalls, c => c.Method == nameof(IVideoExpressApiService.UpdateUpload) && ((Pelberia.Video.Express.Models.UpdateUpload)c.Args[1]).Complete);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
