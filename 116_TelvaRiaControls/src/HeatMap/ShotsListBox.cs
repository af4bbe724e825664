using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Styling;
using Pelberia.Controls;
using Pelberia.Controls.Generators;

namespace TelvaRia.Controls.HeatMap;

public class ShotsListBox : ListBox
{
    /// <summary>
    /// Reusing the ListBox style key makes this control pick up the general list styles instead
    /// of needing its own.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(ListBox);

    protected override Control CreateContainerForItemOverride(object item, int index, object recycleKey)
    {
        // Containers are HeatMapShotLayerItem instances that are recycled on list changes, bound
        // through Content and ContentTemplate.
        return new HeatMapShotLayerItem();
    }

    protected override bool NeedsContainerOverride(object item, int index, out object recycleKey)
    {
        return NeedsContainer<HeatMapShotLayerItem>(item, out recycleKey);
    }
}
