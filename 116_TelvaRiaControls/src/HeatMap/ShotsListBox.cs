using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Generators;
using Avalonia.Styling;
using Pelberia.Controls;
using Pelberia.Controls.Generators;

namespace TelvaRia.Controls.HeatMap;

public class ShotsListBox : ListBoxEx, IStyleable
{
    /// <summary>
    /// Reusing the ListBoxEx style key makes this control pick up the general list styles instead
    /// of needing its own.
    /// </summary>
    Type IStyleable.StyleKey => typeof(ListBoxEx);

    protected override IItemContainerGenerator CreateItemContainerGenerator()
    {
        // Containers are HeatMapShotLayerItem instances that are recycled on list changes, bound
        // through Content and ContentTemplate.
        return new RecyclingItemContainerGenerator<HeatMapShotLayerItem>(this, ContentControl.ContentProperty, ContentControl.ContentTemplateProperty);
    }
}
