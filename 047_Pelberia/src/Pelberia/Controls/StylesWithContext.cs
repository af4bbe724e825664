/*
 * Obsolete style collection that keeps a base URI, so styles added by Uri resolve against it
 * through StyleInclude.
 */
using System;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;

namespace Pelberia.Controls;

[Obsolete("Don't use it")]
public class StylesWithContext : Styles
{
    public StylesWithContext(Uri baseUri)
    {
        BaseUri = baseUri;
    }

    protected Uri BaseUri { get; }

    public void Add(Uri styleUri)
    {
        Add(new StyleInclude(BaseUri) { Source = styleUri });
    }
}
