/*
 * Declares a templated control that holds an item template, a sequence of items, two flags and a
 * highlight brush as direct properties. It has no logic of its own, so what it shows depends on
 * the control template applied to it. Each property keeps its value in a private field. Its setter
 * goes through SetAndRaise, so a change notification is raised only when the new value differs
 * from the stored one.
 */
using System.Collections;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Media;

namespace TelvaRia.Controls;

public class StackedTemplatesPresenter : TemplatedControl
{
    /// <summary>
    /// Direct properties are registered with a getter and setter lambda that reach the backing
    /// field, rather than using the styled-property value store. That means styles cannot set them,
    /// but bindings can.
    /// </summary>
    public static readonly DirectProperty<StackedTemplatesPresenter, IDataTemplate?> ItemTemplateProperty =
        AvaloniaProperty.RegisterDirect<StackedTemplatesPresenter, IDataTemplate?>(nameof(ItemTemplate),
            c => c.ItemTemplate,
            (c, v) => c.ItemTemplate = v);

    /// <summary>
    /// Typed as a plain IEnumerable, so any sequence can be assigned; null is allowed.
    /// </summary>
    public static readonly DirectProperty<StackedTemplatesPresenter, IEnumerable?> ContentItemsProperty =
        AvaloniaProperty.RegisterDirect<StackedTemplatesPresenter, IEnumerable?>(nameof(ContentItems),
            c => c.ContentItems,
            (c, v) => c.ContentItems = v);
    
    public static readonly DirectProperty<StackedTemplatesPresenter, bool> ShowColorsProperty =
        AvaloniaProperty.RegisterDirect<StackedTemplatesPresenter, bool>(nameof(ShowColors),
            c => c.ShowColors, (c, v) => c.ShowColors = v);

    public static readonly DirectProperty<StackedTemplatesPresenter, bool> ShowComparisonRowProperty =
        AvaloniaProperty.RegisterDirect<StackedTemplatesPresenter, bool>(nameof(ShowComparisonRow),
            c => c.ShowComparisonRow,
            (c, v) => c.ShowComparisonRow = v);
    
    public static readonly DirectProperty<StackedTemplatesPresenter, IBrush> HighlightProperty =
        AvaloniaProperty.RegisterDirect<StackedTemplatesPresenter, IBrush>(nameof(Highlight),
            c => c.Highlight,
            (c, v) => c.Highlight = v);

    /// <summary>
    /// Backing field read and written by the registered getter and setter; changing it directly
    /// would skip the change notification.
    /// </summary>
    private IDataTemplate? _itemTemplate;
    public IDataTemplate? ItemTemplate
    {
        get => _itemTemplate;
        set => SetAndRaise(ItemTemplateProperty, ref _itemTemplate, value);
    }

    private IEnumerable? _contentItems;
    public IEnumerable? ContentItems
    {
        get => _contentItems;
        set => SetAndRaise(ContentItemsProperty, ref _contentItems, value);
    }
    
    private bool _showColors;
    public bool ShowColors
    {
        get => _showColors;
        set => SetAndRaise(ShowColorsProperty, ref _showColors, value);
    }
    
    private bool _showComparisonRow;
    public bool ShowComparisonRow
    {
        get => _showComparisonRow;
        set => SetAndRaise(ShowComparisonRowProperty, ref _showComparisonRow, value);
    }
    
    private IBrush? _highlight;
    public IBrush? Highlight
    {
        get => _highlight;
        set => SetAndRaise(HighlightProperty, ref _highlight, value);
    }
}
