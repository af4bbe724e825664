namespace Pelberia.Baseball.Core.Services.Updates;

using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Resolves the ARM64 appcast URL from the Intel appcast URL for Sparkle feed selection.
/// </summary>
public static class AppCastFeedUrl
{
    private const string IntelAppCastFileName = "appcast.xml";
    private const string Arm64AppCastFileName = "appcast-arm64.xml";

    public static bool TryGetArm64FeedUrl(string feedUrl, [NotNullWhen(true)] out string? arm64FeedUrl)
    {
        arm64FeedUrl = null;

        if (!Uri.TryCreate(feedUrl, UriKind.Absolute, out var uri))
        {
            return false;
        }

        // Keep query/fragment as-is; only swap the appcast file name.
        string path = uri.AbsolutePath;

        // Matching ignores case, so ".../AppCast.XML" is accepted too; URLs whose final path
        // segment is not appcast.xml return false.
        if (!path.EndsWith("/" + IntelAppCastFileName, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // Only the file name is cut off and replaced. Example: /feed/appcast.xml becomes
        // /feed/appcast-arm64.xml.
        var builder = new UriBuilder(uri)
        {
            Path = string.Concat(path.AsSpan(0, path.Length - IntelAppCastFileName.Length), Arm64AppCastFileName)
        };

        arm64FeedUrl = builder.Uri.AbsoluteUri;

        return true;
    }
}
