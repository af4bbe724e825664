/*
 * Counts hotkey usages as an OpenTelemetry counter. TryGetHotkeysCounter fetches or creates a
 * shared long counter on the telemetry client, and AddHotKeyUsage adds 1 per usage, tagged with
 * action, gesture, user id and team names from Keys.Properties.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Metrics;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.View.Telemetry;

public static class MeterExtensions
{
    public static Counter<long>? TryGetHotkeysCounter(IOpenTelemetryClient client)
    {
        // Gives null when the client has no Meter, or when the instrument registered under this
        // name is not a Counter<long>.
        return client.GetOrCreateInstrument("editor-client.infrastructure.hotkeys.count",
            (name) => client.Meter?.CreateCounter<long>(name, "{-}", "Number of hotkey usages")) as Counter<long>;
    }

    public static void AddHotKeyUsage(this Meter meter, ActionKeys action,
        HotKey key, string userId, string userTeam)
    {
        if (meter == null)
        {
            return;
        }

        // The meter argument only gates the call. The counter itself comes from the shared
        // OpenTelemetryClient instance.
        Counter<long>? countAssetCounter = TryGetHotkeysCounter(OpenTelemetryClient.Instance);
        if (countAssetCounter == null)
        {
            return;
        }

        const long value = 1L;
        TagList tagList = new TagList
        {
            new KeyValuePair<string, object?>(Keys.Properties.HotkeyAction, action),
            new KeyValuePair<string, object?>(Keys.Properties.HotkeyGesture, key.ToInputGestureString()),
            new KeyValuePair<string, object?>(Keys.Properties.UserId, userId),
            new KeyValuePair<string, object?>(Keys.Properties.UserTeam, userTeam),
        };
        countAssetCounter.Add(value, tagList);
    }
}
