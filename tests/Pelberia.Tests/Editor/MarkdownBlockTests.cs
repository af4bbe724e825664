/*
 * Renders a "warning" styled markdown block headlessly and checks it becomes a Border classed
 * "warning" whose panel holds one TextBlock with the bold markup removed.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Pelberia.Editor.View.Infrastructure.MarkDownPlugins;

namespace Pelberia.Tests.Editor;

public class MarkdownBlockTests
{
    [AvaloniaFact]
    public void A_styled_block_is_a_border_classed_by_its_name_holding_its_rendered_lines()
    {
        var border = new StyledBlockHandler().ProvideControl("", "warning", "Mind **this**.");

        Assert.Contains("warning", border.Classes);
        var paragraph = Assert.IsAssignableFrom<Panel>(border.Child).Children.OfType<TextBlock>().Single();
        Assert.Equal("Mind this.", paragraph.Inlines!.Text);
    }
}
