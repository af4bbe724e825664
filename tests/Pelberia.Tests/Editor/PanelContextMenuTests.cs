using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.ViewModel.Abstract;
using Xunit;

namespace Pelberia.Tests.Editor;

public class PanelContextMenuTests
{
    // The clip menu adds its groups with splitters between them and leaves conditional groups out;
    // the splitters left leading, trailing or doubled go, the ones between items stay.
    [Fact]
    public void RedundantSplittersAreRemovedFromAPanelMenu()
    {
        var split = ContextMenuItemViewModel.Splitter;
        var a = new ContextMenuItemViewModel("Edit", null);
        var b = new ContextMenuItemViewModel("Delete", null);
        var items = new List<ContextMenuItemViewModel> { split, a, split, split, b, split };

        ContextMenuItemViewModel.RemoveRedundantSplitters(items);

        Assert.Equal(new[] { a, split, b }, items.ToArray());
    }
}
