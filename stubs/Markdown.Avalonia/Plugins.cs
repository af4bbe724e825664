// Stand-in for Markdown.Avalonia (not served for Avalonia 11): the plugin contracts the Editor's
// Markdown plugins implement (image path resolver, container block handler) and the plugin set.
using Avalonia.Controls;

namespace Markdown.Avalonia;

/// <summary>Opens the stream of an image the Markdown names (null when it is missing).</summary>
public interface IPathResolver
{
    string AssetPathRoot { set; }
    IEnumerable<string> CallerAssemblyNames { set; }
    Task<Stream> ResolveImageResource(string relativeOrAbsolutePath);
}

/// <summary>Lays out a custom container block (<c>::: name</c> ... <c>:::</c>) from its inner Markdown.</summary>
public interface IContainerBlockHandler
{
    Border ProvideControl(string assetPathRoot, string blockName, string lines);
}

public class MdAvPlugins
{
    public IContainerBlockHandler ContainerBlockHandler { get; set; }
    public IPathResolver PathResolver { get; set; }
}
