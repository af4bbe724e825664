// Stand-in servers of the desktop programs: one web host on http://localhost:5080 (another address with --urls),
// whose route prefixes are the service names the programs' "{0}" base addresses take (auth, security, sport, config,
// basketball, baseball, editor, assets, tagging, heatmap, videoexpress, upload, ...). Each area's routes stand in a
// file of their own; the data they serve is the Store's, seeded from Data/*.json.
using Pelberia.Servers;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://localhost:5080");
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var app = builder.Build();
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "Data"));

app.Use(async (context, next) =>
{
    await next();
    if (context.Response.StatusCode == 404)
        Console.WriteLine($"404 {context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
});

Identity.Map(app, store);
SharedAreas.Map(app, store);
TelvaRiaRoutes.Map(app, store);
BaseballRoutes.Map(app, store);
BaseballReportRoutes.Map(app, store);
BaseballPracticeRoutes.Map(app, store);
EditorRoutes.Map(app, store);
VideoExpressRoutes.Map(app, store);
UploadRoutes.Map(app, store);
XrBackendRoutes.Map(app, store);
XrSpeechRoutes.Map(app, store);
UpdateRoutes.Map(app, store);

app.Run();
