/*
 * Turns HTTP 404 failures from provider calls into a fallback value, deep-copies objects through a
 * JSON round trip, and tells whether a camera angle or video track is the as-logged one. The 404
 * and 409 checks look only for the status code text in the exception message. DefaultOn404 applies
 * that check both to direct HTTP failures and to HTTP failures wrapped in an AggregateException.
 */
using Newtonsoft.Json;
using LanvaLix;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.Data;

public static class DataExtensions
{
    #region Methods

    private static Boolean Is404(this HttpRequestException ex)
    {
        return ex.Message.Contains("404");
    }

    public static Boolean Is409(this HttpRequestException ex)
    {
        return ex.Message.Contains("409");
    }

    /// <summary>
    /// On a 404 this yields a new empty Response rather than null.
    /// </summary>
    public static Task<Response<TResult>> NullOn404<TResult>(this Task<Response<TResult>> task)
        where TResult : class => task.DefaultOn404(() => new Response<TResult>());

    public static async Task<TResult> DefaultOn404<TResult>(this Task<TResult> task,
        Func<TResult> defaultValue = null) where TResult : class
    {
        try
        {
            return await task;
        }
        catch (HttpRequestException ex) when (ex.Is404())
        {
            // With no factory given the result is null; any exception other than a 404 propagates
            // unchanged.
            return defaultValue?.Invoke() ?? null;
        }
        catch (AggregateException e) when (e.InnerExceptions.OfType<HttpRequestException>()
            .Any(e => e.Is404()))
        {
            return defaultValue?.Invoke() ?? null;
        }
    }

    public static T CloneJson<T>(this T source, IList<JsonConverter> converters = null)
    {
        if (source == null)
        {
            return default;
        }

        var deserializeSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Converters = converters
        };
        // Type names are embedded wherever the declared and actual types differ, so derived
        // objects come back as themselves. Replace makes deserialization overwrite collections a
        // constructor fills instead of appending to them.
        var serializeSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source, serializeSettings), deserializeSettings);
    }

    public static Boolean IsAsLogged(this BasicMonikerRef angleRef) => angleRef?.Name == "AsLogged" || angleRef?.Name == "As Logged";

    public static Boolean IsAsLogged(this VideoTrack track) => track?.VideoCameraAngle == VideoCameraAngle.AsLogged || track?.AngleRef?.IsAsLogged() == true;

    #endregion
}
