// Stand-in of the programs' update server: the release feed Velopack's web source reads (GET
// /updates/releases.{channel}.json, {"Assets":[...]}) lists the releases the server was given for the channel, each
// posted to /updates/releases as a Velopack asset (PackageId, Version, Type, FileName…, with its "Channel"); the
// store's "releases" hold them.
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public static class UpdateRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("/updates/releases.{channel}.json", (string channel) =>
            Wire.Json(new JObject { ["Assets"] = new JArray(store.Where("releases", r => (string)r["Channel"] == channel)) }));
        app.MapPost("/updates/releases", async (HttpRequest request) =>
            await Wire.Body(request) is JObject release && release["Version"] != null && release["Channel"] != null
                ? Wire.Ok(store.Add("releases", release, "Version")["Version"])
                : Wire.Fail("A release with its version and channel is expected."));
    }
}
