// Stand-in for ColorTextBlock.Avalonia (Markdown.Avalonia's text block, not served for
// Avalonia 11): the selectable text block each Markdown paragraph is laid out in.
using Avalonia.Controls;

namespace ColorTextBlock.Avalonia;

public class CTextBlock : SelectableTextBlock
{
    protected override Type StyleKeyOverride => typeof(SelectableTextBlock);
}
