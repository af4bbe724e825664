// Stand-in for Markdown.Avalonia (not served for Avalonia 11): Markdig parses the text and each
// block becomes an Avalonia control in a vertical StackPanel (class Markdown_Avalonia_MarkdownViewer).
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using ColorTextBlock.Avalonia;
using Markdig;
using Markdig.Extensions.CustomContainers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MdInline = Markdig.Syntax.Inlines.Inline;

namespace Markdown.Avalonia;

public class Markdown
{
    private static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder().UseCustomContainers().UseEmphasisExtras().Build();
    private string _text = "";

    public MdAvPlugins Plugins { get; set; } = new();
    public string AssetPathRoot { get; set; }

    public Control Transform(string markdown)
    {
        _text = markdown ?? "";
        var panel = new StackPanel();
        panel.Classes.Add("Markdown_Avalonia_MarkdownViewer");
        foreach (var block in global::Markdig.Markdown.Parse(_text, Pipeline))
        {
            if (BlockControl(block) is { } control)
                panel.Children.Add(control);
        }
        return panel;
    }

    private Control BlockControl(Block block)
    {
        switch (block)
        {
            case HeadingBlock heading:
                var title = Text(heading.Inline);
                title.FontWeight = FontWeight.Bold;
                title.FontSize = heading.Level switch { 1 => 28, 2 => 22, 3 => 18, _ => 15 };
                title.Classes.Add("Heading" + heading.Level);
                return title;
            case ParagraphBlock paragraph:
                return Text(paragraph.Inline);
            case CustomContainer container when Plugins?.ContainerBlockHandler is { } handler && container.Count > 0:
                var start = container[0].Span.Start;
                var inner = _text.Substring(start, container[^1].Span.End + 1 - start);
                return handler.ProvideControl(AssetPathRoot, container.Info ?? "", inner);
            case CodeBlock code:
                var codeText = new CTextBlock { Text = code.Lines.ToString(), FontFamily = new FontFamily("monospace") };
                codeText.Classes.Add("CodeBlock");
                return new Border { Child = codeText, Padding = new(6), Background = new SolidColorBrush(Color.FromArgb(0x20, 0x80, 0x80, 0x80)) };
            case ThematicBreakBlock:
                return new Separator();
            case ListBlock list:
                var items = new StackPanel();
                var number = int.TryParse(list.OrderedStart, out var first) ? first : 1;
                foreach (var item in list.OfType<ListItemBlock>())
                {
                    var bullet = new TextBlock { Text = list.IsOrdered ? $"{number++}." : "•", Margin = new(0, 0, 6, 0) };
                    var row = new DockPanel { Margin = new(12, 0, 0, 0) };
                    DockPanel.SetDock(bullet, Dock.Left);
                    row.Children.Add(bullet);
                    row.Children.Add(Children(item));
                    items.Children.Add(row);
                }
                return items;
            case QuoteBlock quote:
                return new Border { Child = Children(quote), Padding = new(10, 2, 2, 2), BorderThickness = new(4, 0, 0, 0), BorderBrush = Brushes.Gray };
            case ContainerBlock other:
                return Children(other);
            default:
                return null;
        }
    }

    private StackPanel Children(ContainerBlock container)
    {
        var panel = new StackPanel();
        foreach (var block in container)
        {
            if (BlockControl(block) is { } control)
                panel.Children.Add(control);
        }
        return panel;
    }

    private CTextBlock Text(ContainerInline inline)
    {
        var inlines = new InlineCollection();
        if (inline != null)
            AddInlines(inlines, inline);
        return new CTextBlock { Inlines = inlines, TextWrapping = TextWrapping.Wrap, Margin = new(0, 4) };
    }

    private void AddInlines(InlineCollection target, ContainerInline container)
    {
        foreach (var inline in container)
        {
            if (InlineElement(inline) is { } element)
                target.Add(element);
        }
    }

    private global::Avalonia.Controls.Documents.Inline InlineElement(MdInline inline)
    {
        switch (inline)
        {
            case LiteralInline literal:
                return new Run(literal.Content.ToString());
            case CodeInline code:
                return new Run(code.Content) { FontFamily = new FontFamily("monospace") };
            case LineBreakInline br:
                return br.IsHard ? new LineBreak() : new Run(" ");
            case AutolinkInline link:
                return new Underline { Inlines = { new Run(link.Url) } };
            case LinkInline { IsImage: true } image:
                return new InlineUIContainer(Image(image.Url));
            case EmphasisInline emphasis:
                Span span = emphasis.DelimiterChar == '~' ? new Span { TextDecorations = TextDecorations.Strikethrough }
                          : emphasis.DelimiterCount >= 2 ? new Bold() : new Italic();
                AddInlines(span.Inlines, emphasis);
                return span;
            case LinkInline link:
                return new InlineUIContainer(new CHyperlink(string.Concat(link.Descendants<LiteralInline>().Select(l => l.Content.ToString())), link.Url));
            case ContainerInline other:
                var rest = new Span();
                AddInlines(rest.Inlines, other);
                return rest;
            default:
                return null;
        }
    }

    /// <summary>The image is opened through the path resolver and shown once its stream is read.</summary>
    private CImage Image(string url)
    {
        var image = new CImage { HorizontalAlignment = HorizontalAlignment.Left };
        if (Plugins?.PathResolver is { } resolver && !string.IsNullOrEmpty(url))
        {
            _ = LoadAsync();

            async Task LoadAsync()
            {
                await using var stream = await resolver.ResolveImageResource(url);
                if (stream == null)
                    return;
                var bitmap = new Bitmap(stream);
                await Dispatcher.UIThread.InvokeAsync(() => image.Source = bitmap);
            }
        }
        return image;
    }
}
