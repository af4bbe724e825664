// Stand-in of the XR backend's text-to-speech service (/xr/storage/api/v3/speech), which the app's voice guidance calls:
// the voices it can speak with (listed as the speech service lists them) and speech for an SSML text, in the output format
// the request names. The speech is really made, by FFmpeg's Flite voices (the flite filter) over the text inside the SSML;
// raw PCM formats ("raw-48khz-16bit-mono-pcm") come back as headerless 16-bit mono samples at the rate named, others as WAV;
// an SSML text without words gets an empty answer, which the app turns into a silent clip.
// Signed-in callers only.
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public static class XrSpeechRoutes
{
    /// <summary>Flite's voices, named as the app names voices (locale, then the voice).</summary>
    private static readonly (string ShortName, string Flite, string Gender)[] Voices =
    {
        ("en-US-KalNeural", "kal16", "Male"),
        ("en-US-SltNeural", "slt", "Female"),
        ("en-GB-AwbNeural", "awb", "Male"),
        ("en-US-RmsNeural", "rms", "Male"),
    };

    public static void Map(WebApplication app, Store store)
    {
        var speech = app.MapGroup("/xr/storage/api/v3/speech");
        speech.MapGet("/voices", (HttpRequest request) =>
        {
            if (Wire.Claims(request) == null)
                return Results.Unauthorized();
            return Wire.Json(new JArray(Voices.Select(v => new JObject
            {
                ["Name"] = v.ShortName,
                ["DisplayName"] = v.Flite,
                ["LocalName"] = v.Flite,
                ["ShortName"] = v.ShortName,
                ["Gender"] = v.Gender,
                ["Locale"] = v.ShortName.Substring(0, 5),
                ["LocaleName"] = v.ShortName.StartsWith("en-GB") ? "English (United Kingdom)" : "English (United States)",
                ["SampleRateHertz"] = "16000",
                ["VoiceType"] = "Neural",
                ["Status"] = "GA",
                ["WordsPerMinute"] = "150",
            })));
        });

        speech.MapPost("/synthesize", async (HttpRequest request) =>
        {
            if (Wire.Claims(request) == null)
                return Results.Unauthorized();
            using var reader = new StreamReader(request.Body);
            var ssml = await reader.ReadToEndAsync();
            var voiceName = Regex.Match(ssml, "<voice[^>]*name=['\"]([^'\"]+)['\"]").Groups[1].Value;
            var text = WebUtility.HtmlDecode(Regex.Replace(ssml, "<[^>]+>", " ")).Trim();
            var voice = Voices.FirstOrDefault(v => v.ShortName == voiceName).Flite ?? "slt";
            string format = request.Headers["X-Output-Format"];
            var rate = Regex.Match(format ?? "", @"(\d+)khz") is { Success: true } m ? int.Parse(m.Groups[1].Value) * 1000 : 16000;
            bool raw = (format ?? "").StartsWith("raw-");
            if (text.Length == 0)
                return Results.Bytes(Array.Empty<byte>(), raw ? "audio/pcm" : "audio/wav");

            var textFile = Path.GetTempFileName();
            try
            {
                await File.WriteAllTextAsync(textFile, text);
                var arguments = $"-loglevel error -f lavfi -i \"flite=textfile='{textFile}':voice={voice}\" -ar {rate} -ac 1 " +
                                (raw ? "-f s16le -acodec pcm_s16le" : "-f wav") + " pipe:1";
                var (audio, error) = await Run("ffmpeg", arguments);
                return audio != null ? Results.Bytes(audio, raw ? "audio/pcm" : "audio/wav") : Results.Problem(error, statusCode: 500);
            }
            finally
            {
                File.Delete(textFile);
            }
        });
    }

    private static async Task<(byte[], string)> Run(string tool, string arguments)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo(tool, arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            })!;
            using var output = new MemoryStream();
            var copy = process.StandardOutput.BaseStream.CopyToAsync(output);
            var error = process.StandardError.ReadToEndAsync();
            await process.WaitForExitAsync();
            await copy;
            return process.ExitCode == 0 && output.Length > 0 ? (output.ToArray(), null) : (null, "Speech could not be made: " + await error);
        }
        catch (Exception e)
        {
            return (null, "Speech could not be made: " + e.Message);
        }
    }
}
