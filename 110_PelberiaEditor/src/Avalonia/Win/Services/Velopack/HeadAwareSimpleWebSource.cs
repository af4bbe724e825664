/*
 * A Velopack web update source whose downloads go through HeadAwareHttpClientFileDownloader, so
 * progress has a known total length.
 */
using System;
using Velopack.Sources;

namespace Pelberia.Editor.Avalonia.Win.Services.Velopack;

internal sealed class HeadAwareSimpleWebSource : SimpleWebSource
{
    public HeadAwareSimpleWebSource(string baseUrl)
        : base(baseUrl, new HeadAwareHttpClientFileDownloader())
    {
    }

    public HeadAwareSimpleWebSource(Uri baseUri)
        : base(baseUri, new HeadAwareHttpClientFileDownloader())
    {
    }
}
