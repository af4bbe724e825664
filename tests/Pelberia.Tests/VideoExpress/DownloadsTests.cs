using System.Net;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Services;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.VideoExpress;

public class DownloadsTests
{
    // Each download lands in its own job's folder ("<game> (<job id>)"): the folder of job 1, a game of
    // 2026, is not job 2's although its name holds a 2, and job 2 gets a folder of its own.
    [Fact]
    public void A_download_goes_to_the_folder_of_its_own_job()
    {
        var downloads = Path.Combine(Path.GetTempPath(), $"downloads-{Guid.NewGuid():N}");
        var configuration = Fake<IConfigurationService>(out _, (m, _) => m.Name == "get_VideoExpressDownloadDirectory" ? downloads : null);
        var locations = new DownloadLocationService(configuration, new DiskFileService());
        try
        {
            locations.SetLocation(1, "2026.11.20 - Hawks vs Eagles");
            locations.SetLocation(2, "2026.11.27 - Wolves vs Hawks");

            Assert.Equal(Path.Combine(downloads, "2026.11.20 - Hawks vs Eagles (1)"), locations.GetLocation(1));
            Assert.Equal(Path.Combine(downloads, "2026.11.27 - Wolves vs Hawks (2)"), locations.GetLocation(2));
            Assert.False(locations.HasLocation(3));
        }
        finally
        {
            Directory.Delete(downloads, true);
        }
    }

    // At the start the program resumes the downloads the server lists, but not a finished or a
    // cancelled one.
    [Fact]
    public async Task Only_unfinished_downloads_are_resumed()
    {
        var api = Fake<IVideoExpressApiService>(out _, (m, _) => m.Name == nameof(IVideoExpressApiService.GetDownloads)
            ? Task.FromResult(new List<Download>
            {
                new() { Id = 1, Status = DownloadStatus.Complete, Type = DownloadType.GameVideoRaw },
                new() { Id = 2, Status = DownloadStatus.Loading, Type = DownloadType.GameVideoRaw },
                new() { Id = 3, Status = DownloadStatus.Cancelled, Type = DownloadType.GameVideoRaw },
            })
            : null);
        var timeZone = Fake<ITimeZoneService>(out _, (m, _) => m.Name == "get_DisplayTimeZone" ? TimeZoneInfo.Utc : null);
        var downloads = new DownloadDataService(api, Fake<IConfigurationService>(out _), Fake<IUserService>(out _),
            Fake<IDownloadFileServiceRepository>(out _), Fake<IWebServiceClient>(out _), timeZone);

        Assert.Equal(new[] { 2 }, (await downloads.GetConfig(null)).Select(d => d.DownloadJobID));
    }

    // A range the file server refuses fails the download, and the refused reply is released
    // instead of holding its connection.
    [Fact]
    public async Task A_refused_range_releases_the_reply()
    {
        var body = new MemoryStream(new byte[16]);
        var server = new HttpClient(new Server(new HttpResponseMessage(HttpStatusCode.Forbidden) { Content = new StreamContent(body) }));
        var configuration = Fake<IConfigurationService>(out _, (m, _) => m.Name is "get_UploadMaxThreads" or "get_UploadChunkTimeout" ? 1000 : null);

        await Assert.ThrowsAsync<HttpRequestException>(() => new BaseWebServiceClient(configuration)
            .DoGetStream("https://files.example.com/game.mp4", 0, 15, null, server, CancellationToken.None));
        Assert.False(body.CanRead);
    }

    // A file server that streams its reply in chunks sends no Content-Length; the stream still opens
    // and gives the whole body.
    [Fact]
    public async Task A_chunked_reply_without_a_length_opens_its_stream()
    {
        var reply = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(new MemoryStream(new byte[] { 1, 2, 3, 4 })) };
        reply.Headers.TransferEncodingChunked = true;
        var configuration = Fake<IConfigurationService>(out _, (m, _) => m.Name is "get_UploadMaxThreads" or "get_UploadChunkTimeout" ? 1000 : null);

        using var stream = await new BaseWebServiceClient(configuration)
            .DoGetStream("https://files.example.com/game.mp4", null, null, null, new HttpClient(new Server(reply)), CancellationToken.None);
        var body = new MemoryStream();
        await (await stream.Open()).CopyToAsync(body);
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, body.ToArray());
    }

    // Downloading a.mp4 in chunks clears only its own stale chunks: the chunk of camera a.mp4,
    // downloading in the same job folder, stays.
    [Fact]
    public async Task A_chunked_download_keeps_the_chunks_of_a_file_whose_name_holds_its_own()
    {
        var downloads = Path.Combine(Path.GetTempPath(), $"downloads-{Guid.NewGuid():N}");
        var configuration = Fake<IConfigurationService>(out _, (m, _) => m.Name switch
        {
            "get_VideoExpressDownloadDirectory" => downloads,
            "get_DownloadChunkSize" or "get_DownloadWriteSize" => 4,
            "get_DownloadMaxThreads" => 2,
            "get_DownloadReadTimeout" => 60000,
            "get_DownloadResumeChunks" => true,
            _ => null,
        });
        var web = Fake<IWebServiceClient>(out _, (m, _) => m.Name == nameof(IWebServiceClient.DoGetStream)
            ? Task.FromResult<IWebStream>(new Body(new byte[] { 1, 2, 3, 4 }))
            : null);
        var files = new DiskFileService();
        var locations = new DownloadLocationService(configuration, files);
        var user = Fake<IUserService>(out _);
        var chunks = new DownloadFileChunkService(configuration, web, locations, files, user,
            new DownloadFileService(configuration, web, locations, files, user));
        var job = new Pelberia.VideoExpress.Model.Models.DownloadJob { Config = new Pelberia.VideoExpress.Model.Models.DownloadConfiguration { DownloadJobID = 5 } };
        var file = job.AddFiles(new[] { new Pelberia.VideoExpress.Model.Models.DownloadFile { GetUrl = () => "https://files.example.com/a.mp4", LocalName = "a.mp4", FileSize = 4 } }).Single();
        file.Paused = false;
        try
        {
            locations.SetLocation(5, "Practice");
            var otherChunk = Path.Combine(locations.GetLocation(5), "camera a.mp4.00000.tmp");
            File.WriteAllBytes(otherChunk, new byte[] { 9 });

            await chunks.Download(file).WaitAsync(TimeSpan.FromSeconds(30));

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(Path.Combine(locations.GetLocation(5), "a.mp4")));
            Assert.True(File.Exists(otherChunk));
        }
        finally
        {
            job.Cancel();
            Directory.Delete(downloads, true);
        }
    }

    // Stands for a file server's reply body.
    private sealed class Body(byte[] bytes) : IWebStream
    {
        public Task<Stream> Open() => Task.FromResult<Stream>(new MemoryStream(bytes));
        public string Hash => "";
        public Uri ResponseUri => null;
        public void Dispose() { }
    }

    // Stands for the file server: answers every request with the given reply.
    private sealed class Server(HttpResponseMessage reply) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => Task.FromResult(reply);
    }
}
