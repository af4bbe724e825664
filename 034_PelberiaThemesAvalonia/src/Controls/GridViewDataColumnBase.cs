/*
 * Extends the text column with an editable flag, sort defaults, header alignment, template
 * overrides and auto-suggest editing. IsEditable is recomputed whenever GridView or IsReadOnly is
 * assigned, and it toggles an "IsEditable" cell style class. When a cell enters editing,
 * PrepareCellForEdit selects the text and calls BindAutoSuggest. BindAutoSuggest asks
 * GetAutoSuggestValues for sorted distinct column values and hands them to an AutoSuggestTextBox.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Threading;
using Serilog;
using Pelberia.Client;
using Pelberia.Controls;
using Pelberia.Themes.Avalonia.Extensions;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Data grid column that basically holds a single property from a data row.
/// </summary>
public class GridViewDataColumnBase : DataGridTextColumn
{
    public static readonly DirectProperty<GridViewDataColumn, bool> IsEditableProperty =
    AvaloniaProperty.RegisterDirect<GridViewDataColumn, bool>(
        nameof(IsEditable),
        o => o.IsEditable,
        (o, v) => o.IsEditable = v,
        enableDataValidation: true);

    public static readonly StyledProperty<HorizontalAlignment> HeaderContentAlignmentProperty =
        AvaloniaProperty.Register<GridViewDataColumnBase, HorizontalAlignment>(nameof(HeaderContentAlignment));

    public static readonly StyledProperty<ListSortDirection> DefaultSortDirectionProperty =
        AvaloniaProperty.Register<GridViewDataColumnBase, ListSortDirection>(nameof(DefaultSortDirection), ListSortDirection.Ascending);

    public static readonly StyledProperty<ListSortDirection?> SortDirectionProperty =
        AvaloniaProperty.Register<GridViewDataColumnBase, ListSortDirection?>(nameof(SortDirection), defaultValue: null);

    public static readonly StyledProperty<string?> AutoSuggestMemberPathProperty =
        AvaloniaProperty.Register<GridViewDataColumnBase, string?>(nameof(AutoSuggestMemberPath), default(string));

    private GridView? _gridView;

    private bool _isEditable;

    public GridView? GridView
    {
        get => _gridView;
        set
        {
            _gridView = value;
            UpdateIsEditable();
        }
    }

    public override bool IsReadOnly
    {
        get => base.IsReadOnly;
        set
        {
            base.IsReadOnly = value;
            UpdateIsEditable();
        }
    }

    public double? AutoResizeMaxWidth { get; set; }

    /// <summary>
    /// A cell is editable only when neither the column nor the grid view is read-only, and a
    /// missing grid view counts as not read-only. For example, a column that is not read-only with
    /// no grid view gives true. Assigning a read-only grid view then gives false.
    /// </summary>
    private void UpdateIsEditable()
    {
        IsEditable = !IsReadOnly && !(GridView?.IsReadOnly ?? false);
    }

    public bool IsEditable
    {
        get => _isEditable;
        private set
        {
            // SetAndRaise returns true only when the value actually changes, so the style class is
            // touched only on real transitions.
            if (SetAndRaise(IsEditableProperty, ref _isEditable, value))
                CellStyleClasses.Set("IsEditable", IsEditable);
        }
    }

    public bool IsResizable { get; set; }

    public TextAlignment TextAlignment { get; set; }

    public HorizontalAlignment HeaderContentAlignment
    {
        get => GetValue(HeaderContentAlignmentProperty);
        set => SetValue(HeaderContentAlignmentProperty, value);
    }

    public ListSortDirection DefaultSortDirection
    {
        get => GetValue(DefaultSortDirectionProperty);
        set => SetValue(DefaultSortDirectionProperty, value);
    }

    public ListSortDirection? SortDirection
    {
        get => GetValue(SortDirectionProperty);
        set => SetValue(SortDirectionProperty, value);
    }

    /// <summary>
    /// This is an alias for the base column's Binding: reading and writing it works on that same
    /// binding.
    /// </summary>
    public virtual IBinding? DataMemberBinding
    {
        get =>
            // use base binding
            Binding;
        set => Binding = value;
    }

    // Useful for simple fields i.e. customer name or redress date etc
    /// <summary>
    /// This property sets the member path whose distinct values are offered as autosuggestions when editing.
    /// If left blank or empty then no autosuggestions are offered.
    /// </summary>
    public string? AutoSuggestMemberPath
    {
        get => GetValue(AutoSuggestMemberPathProperty);
        set => SetValue(AutoSuggestMemberPathProperty, value);
    }

    /// <summary>
    /// Overrides cell of the column if present
    /// </summary>
    public DataTemplate? CellTemplateOverride { get; set; }

    /// <summary>
    /// Overrides cell editing of the column if present
    /// </summary>
    public DataTemplate? CellEditingTemplateOverride { get; set; }

    /// <summary>
    /// Does nothing here; the filterable column overrides it to add the class to its header
    /// decorator.
    /// </summary>
    public virtual void AddHeaderStyleClass(string styleClass) { }

    /// <summary>
    /// Default value = true
    /// </summary>
    public bool IsVisibleDefaultValue { get; set; } = true;

    /// <summary>
    /// The constructor is protected, so only subclasses create instances.
    /// </summary>
    protected GridViewDataColumnBase() { }

    protected override object? PrepareCellForEdit(Control editingElement, RoutedEventArgs editingEventArgs)
    {
        // The base result is passed back unchanged; the text box handling only adds selection and
        // suggestions.
        var val = base.PrepareCellForEdit(editingElement, editingEventArgs);
        if (editingElement is TextBox editTextBox)
        {
            editTextBox.SelectAllWithSetCaretStart(Dispatcher.UIThread);

            //handle auto suggest box editing support
            BindAutoSuggest(editTextBox);
        }

        return val;
    }

    protected virtual void BindAutoSuggest(TextBox editTextBox)
    {
        // The values are copied into an array once, so the Any check and the Suggestions
        // assignment do not enumerate the source twice.
        string[]? distinctColumnValues = GetAutoSuggestValues()?.ToArray();
        if (distinctColumnValues is not null && distinctColumnValues.Any())
        {
            // Suggestions are attached only to an AutoSuggestTextBox. A plain TextBox still gets
            // its text selected but receives no suggestions.
            if (editTextBox is AutoSuggestTextBox autoSuggestText)
            {
                autoSuggestText.Suggestions = distinctColumnValues;
                //Indicate AutoSuggestTextBox Allows Enter key to be used to linefeed when editing if the string already has a line feed in it.
                autoSuggestText.AcceptsReturn = (autoSuggestText.Text ?? "").Contains(autoSuggestText.NewLine);
            }
        }
    }

    /// <summary>
    /// There are three outcomes: null when no member path is set, sorted distinct values when
    /// ItemsSource is a ListProxy, and an empty sequence otherwise. For example, distinct values
    /// "b" and "a" come back as "a", "b".
    /// </summary>
    protected virtual IEnumerable<string>? GetAutoSuggestValues()
    {
        if (string.IsNullOrEmpty(AutoSuggestMemberPath))
            return null;
        if (GridView.ItemsSource is ListProxy listProxy)
        {
            return listProxy.GetColumnDistinctValues(AutoSuggestMemberPath).OrderBy(s => s);
        }
        return [];
    }

    public CustomSortDescriptor? CustomSortDescriptor { get; set; }
    public string? DisplayInFilterColumnPath { get; set; }
    /// <summary>
    /// A CustomSortDescriptor set on the column takes precedence. Otherwise a new descriptor is
    /// built on each call from the sort or binding member path, with null as its second argument.
    /// </summary>
    public CustomSortDescriptor GetSortDescriptor()
    {
        if (CustomSortDescriptor != null) return CustomSortDescriptor;
        return new CustomSortDescriptor(this.GetSortMemberPathOrBindingMemberPath(), null);
    }
}
