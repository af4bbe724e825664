// Stand-in for ColorTextBlock.Avalonia (Markdown.Avalonia's text block, not served for
// Avalonia 11): the selectable text block each Markdown paragraph is laid out in, styled by its own
// type (the viewers' ctxt|CTextBlock styles, e.g. the headings' colours).
using Avalonia.Controls;

namespace ColorTextBlock.Avalonia;

public class CTextBlock : SelectableTextBlock
{
}
