using System.Net;
using System.Net.Http;
using Pelberia.Client;
using Pelberia.Client.Web;
using Pelberia.Client.Web.Scraped;
using Pelberia.Client.Web.Sport;
using Pelberia.Client.Web.Transport;
using WebClient = Pelberia.Client.Web.Transport.WebClient;

namespace Pelberia.Tests.Client;

public class WebApiClientTests
{
    // Stands for the server: records the request and answers with the given reply.
    private sealed class Server(HttpStatusCode status, string reply) : HttpMessageHandler
    {
        /// <summary>
        /// Only the last request through this handler is kept.
        /// </summary>
        public HttpRequestMessage Request;
        public string Body;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Request = request;
            // Read inside SendAsync so tests can check the body as text; null when the request has
            // no content, as for a GET.
            Body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
            // Every request gets the same status and body, whatever it asked for.
            return new HttpResponseMessage(status) { Content = new StringContent(reply) };
        }
    }

    public class Item
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// The token passed here is what the Authorization header must carry as its Bearer parameter.
    /// </summary>
    private static WebApiClient Client(Server server, string token = "tok")
    {
        var settings = WebClientSettings.GetDefaultSettings("http://api.test");
        var transport = new WebClient(settings, new UserStore { UserToken = token }, new ReflectionBasedCallerApplication(),
            new AbsoluteUriBuilder(), () => new HttpClient(server));
        return new WebApiClient(transport, new JsonSerializer());
    }

    [Fact]
    public async Task Post_sends_json_body_with_bearer_token_and_context_in_the_query()
    {
        var server = new Server(HttpStatusCode.OK, "{\"Name\":\"ok\",\"Count\":2}");
        var uri = new AbsoluteUriBuilder().Create(WebClientSettings.GetDefaultSettings("http://api.test").BaseballBaseAddress, "events");

        await Client(server).Post<Item, Item>(uri, new Item { Name = "a", Count = 1 },
            new Dictionary<string, string> { ["noQaMode"] = "True" }, CancellationToken.None);

        Assert.Equal(HttpMethod.Post, server.Request.Method);
        // The baseball base address resolves to /baseball/api, and the context dictionary becomes
        // the query string, here noQaMode=True.
        Assert.Equal("http://api.test/baseball/api/events?noQaMode=True", server.Request.RequestUri.ToString());
        Assert.Equal("Bearer", server.Request.Headers.Authorization.Scheme);
        Assert.Equal("tok", server.Request.Headers.Authorization.Parameter);
        Assert.Contains("\"Name\":\"a\"", server.Body);
        Assert.Equal("application/json", server.Request.Content.Headers.ContentType.MediaType);
    }

    [Fact]
    public async Task Get_reads_the_reply_as_the_asked_type()
    {
        var server = new Server(HttpStatusCode.OK, "{\"Name\":\"reply\",\"Count\":7}");

        var item = await Client(server).Get<Item>(new Uri("http://api.test/sport/api/items/1"), CancellationToken.None);

        Assert.Equal(HttpMethod.Get, server.Request.Method);
        Assert.Equal("reply", item.Name);
        Assert.Equal(7, item.Count);
    }

    [Fact]
    public async Task Error_reply_throws_with_its_status_but_bad_request_body_is_read()
    {
        // A NotFound reply throws HttpRequestException, and GetHttpStatusCode reads the status
        // back from it.
        var notFound = await Assert.ThrowsAsync<HttpRequestException>(() =>
            Client(new Server(HttpStatusCode.NotFound, "missing")).Get<Item>(new Uri("http://api.test/x"), CancellationToken.None));
        Assert.Equal(HttpStatusCode.NotFound, notFound.GetHttpStatusCode());

        // A BadRequest reply does not throw; its body is deserialized like a success reply.
        var item = await Client(new Server(HttpStatusCode.BadRequest, "{\"Name\":\"invalid\"}")).Get<Item>(new Uri("http://api.test/x"), CancellationToken.None);
        Assert.Equal("invalid", item.Name);
    }

    // Hands out at most two bytes per read, as a network or decoding stream may.
    private sealed class TrickleStream(byte[] data) : MemoryStream(data)
    {
        /// <summary>
        /// Only this array-based ReadAsync overload is capped at two bytes; the other read methods
        /// behave as MemoryStream's do.
        /// </summary>
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) =>
            base.ReadAsync(buffer, offset, Math.Min(count, 2), cancellationToken);
    }

    [Fact]
    public async Task UploadImage_sends_the_whole_image_when_reads_return_part_of_it()
    {
        var server = new Server(HttpStatusCode.OK, "");
        // Seven bytes take four capped reads (2, 2, 2, 1), so an upload that kept only the first
        // read would send two bytes.
        var image = new byte[] { 1, 2, 3, 4, 5, 6, 7 };
        var settings = WebClientSettings.GetDefaultSettings("http://api.test");
        var commands = new UploadCommands(Client(server), settings, new AbsoluteUriBuilder());

        await commands.UploadImage<global::LanvaLix.Sport.Team>("t1", new TrickleStream(image));

        // The body must contain the Base64 of all seven bytes.
        Assert.Contains(Convert.ToBase64String(image), server.Body);
    }

    [Fact]
    public async Task Agent_search_goes_to_the_agents_path()
    {
        var server = new Server(HttpStatusCode.OK, "{}");
        var settings = WebClientSettings.GetDefaultSettings("http://api.test");
        var commands = new ScrapingAgentCommands(Client(server), settings, new AbsoluteUriBuilder());

        await commands.Search("s1");

        // StartsWith leaves room for a query string after the agents search path.
        Assert.StartsWith(settings.ScrapedBaseAddress + "/agents/search/sportId/s1", server.Request.RequestUri.ToString());
    }
}
