/*
 * Drives the asset download code through in-memory HTTP handlers and temporary folders.
 * FileDownloader must keep a file only when the body matched the announced Content-Length, and
 * must overwrite a left-over temp file instead of writing after it. AssetDownloader must return
 * null and save nothing when the server answers 400.
 */
using System.Net;
using Pelberia.Asset.DownloadClient;

namespace Pelberia.Tests.Media;

// The asset download job counts a file as done only when all its announced bytes arrived.
public class FileDownloadTests
{
    /// <summary>
    /// Returns the given body but announces announcedLength as its Content-Length, so a value
    /// larger than the body stands for a transfer that ended early.
    /// </summary>
    private sealed class Server(byte[] body, long announcedLength) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var content = new ByteArrayContent(body);
            content.Headers.ContentLength = announcedLength;
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = content });
        }
    }

    /// <summary>
    /// Each call gets its own folder and a one-slot semaphore; the file name is taken from the
    /// URL's last segment, seg1.ts. Record.ExceptionAsync captures a failure instead of throwing,
    /// so both results can be checked afterwards.
    /// </summary>
    private static async Task<(string folder, Exception error)> Download(byte[] body, long announcedLength)
    {
        var folder = Path.Combine(Path.GetTempPath(), $"download-{Guid.NewGuid():N}");
        var downloader = new FileDownloader(new HttpClient(new Server(body, announcedLength)), new SemaphoreSlim(1), "http://cdn.test/media/seg1.ts", folder);
        var error = await Record.ExceptionAsync(() => downloader.DownloadAsync());
        return (folder, error);
    }

    [Fact]
    public async Task ShortBodyFailsAndLeavesNoFileWhileAFullOneIsKept()
    {
        // Four bytes arrive where ten were announced.
        var (shortFolder, shortError) = await Download(new byte[] { 1, 2, 3, 4 }, 10);
        // Four bytes arrive and four were announced.
        var (fullFolder, fullError) = await Download(new byte[] { 1, 2, 3, 4 }, 4);
        try
        {
            Assert.IsType<FileDownloadException>(shortError);
            Assert.False(File.Exists(Path.Combine(shortFolder, "seg1.ts")));
            Assert.Null(fullError);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(fullFolder, "seg1.ts")));
        }
        finally
        {
            // Directory.Delete throws for a folder that does not exist, so these lines also expect
            // the downloader to create its folder when the download fails.
            Directory.Delete(shortFolder, true);
            Directory.Delete(fullFolder, true);
        }
    }

    [Fact]
    public async Task ALeftOverLongerTempFileDoesNotTrailTheNewDownload()
    {
        var folder = Path.Combine(Path.GetTempPath(), $"download-{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);
        // An eight-byte temp file, longer than the new body: if the download wrote over it without
        // truncating, the final file would end in four 9s.
        File.WriteAllBytes(Path.Combine(folder, "seg1.ts.tmp"), new byte[] { 9, 9, 9, 9, 9, 9, 9, 9 });
        try
        {
            var downloader = new FileDownloader(new HttpClient(new Server(new byte[] { 1, 2, 3, 4 }, 4)), new SemaphoreSlim(1), "http://cdn.test/media/seg1.ts", folder);
            await downloader.DownloadAsync();
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(folder, "seg1.ts")));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Answers every request with 400 Bad Request.
    /// </summary>
    private sealed class Refusing : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => Task.FromResult(new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent("bad request") });
    }

    [Fact]
    public async Task AnAssetAnsweredWithBadRequestIsNotSavedAsDownloaded()
    {
        var folder = Path.Combine(Path.GetTempPath(), $"download-{Guid.NewGuid():N}");
        try
        {
            var downloader = new AssetDownloader(folder, default, new HttpClient(new Refusing()));
            // A refused asset gives null instead of a path, and no clip.mp4 appears in the folder.
            Assert.Null(await downloader.DownloadAsset("http://cdn.test/media/clip.mp4"));
            Assert.False(File.Exists(Path.Combine(folder, "clip.mp4")));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
