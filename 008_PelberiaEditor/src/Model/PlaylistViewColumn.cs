/*
 * Describes the columns of a playlist grid. The base column holds display, sorting, filtering,
 * visibility and overlay settings, and gets a row's value in two steps: GetSelectorSource picks
 * the object to read, and GetValue reads from it. The generic column compiles a selector
 * expression into a delegate, and takes the data, sort and filter paths from the property names
 * its selectors read. PlaylistViewColumn reads directly from the row.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Validation;
using Pelberia.Editor.Model.Model.Playlist;

namespace Pelberia.Editor.Model;

public abstract class BasePlaylistViewColumn
{
    /// <summary>
    /// Explicit name that takes priority over DataPath when it is set.
    /// </summary>
    string? _dataPropertyName;

    /// <summary>
    /// Called before GetValue to pick the object that a row's value is read from.
    /// </summary>
    public abstract IPlaylistViewColumnSelectorSource GetSelectorSource(IPlaylistViewColumnContent row);
    public abstract object? GetValue(IPlaylistViewColumnSelectorSource source);
    /// <summary>
    /// Raised with the new value only when IsVisible actually changes.
    /// </summary>
    public event Action<bool>? OnVisibilityChanged;
    public string Id { get; }
    public string Header { get; }
    public string? AlternateHeader { get; set; }
    public Func<object, object, ValidationResult>? Validation { get; }
    public bool IsReadOnly { get; set; }
    public bool CanOverrideReadOnly { get; set; } = false;
    public object? Default { get; set; }
    public bool IsSortable { get; set; } = true;
    public bool IsFilterable { get; set; }
    public string? DataTemplateName { get; set; }
    public string? EditingDataTemplateName { get; set; }
    public TextAlignment TextAlignment { get; set; }
    public string? CellStyle { get; set; }
    public string? HeaderStyle { get; set; }
    public double Width { get; set; }
    public double? AutoResizeMaxWidth { get; set; }
    public string? DataPath { get; protected set; }
    public string? SortingColumnPath { get; protected set; }
    public string? DisplayInFilterColumnPath { get; protected set; }
    public string? DataTemplateSelector { get; set; }
    public bool IsAutoSuggestEnabled { get; set; }
    private bool _isVisible = true;

    public bool IsVisibleDefaultValue { get; set; } = true;
    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            // Assigning the same value returns early, so listeners see only real changes.
            if (value == _isVisible)
                return;
            _isVisible = value;
            OnVisibilityChanged?.Invoke(value);
        }
    } 
    
    /// <summary>
    /// Falls back to DataPath while no explicit name is set. Setting null brings the fallback back.
    /// </summary>
    public string? DataPropertyName
    {
        get => _dataPropertyName ?? DataPath;
        set => _dataPropertyName = value;
    }

    public ListSortDirection? DefaultSortDirection { get; set; }
    public ListSortDirection? SortDirection { get; set; }
    
    public PlaylistCustomFilterType CustomFilterType { get; set; }
    public BulkTextOverlayShapeConfiguration? Indicator { get; set; }
    public Type? ValueConverterContractType { get; set; }
    public Type? ValueAsStringConverterContractType { get; set; }
    public bool IsBulkTextOverlayVisibleWhenHasData { get; set; }
    public bool IsBulkTextOverlayIgnoringHeader { get; set; }
    public float BulkTextOverlayLogicalWidth { get; set; } = .25f;
    public uint? BulkTextOverlayPlacementOrder { get; set; }
    protected BasePlaylistViewColumn(string id, string header, Func<object, object, ValidationResult>? validation = null)
    {
        Id = id;
        Header = header;
        Validation = validation;
    }
    
    /// <summary>
    /// Uses the as-string contract only when it is asked for and set. Otherwise it returns the
    /// plain contract, which may be null.
    /// </summary>
    public Type? GetConverterContractType(bool preferAsString) 
        => preferAsString && ValueAsStringConverterContractType is not null 
            ? ValueAsStringConverterContractType 
            : ValueConverterContractType;
}

/// <summary>
/// Column whose value comes from a typed selector expression over TSelectorSource.
/// </summary>
public abstract class BasePlaylistViewColumn<TSelectorSource> : BasePlaylistViewColumn
    where TSelectorSource : IPlaylistViewColumnSelectorSource
{
    private readonly Expression<Func<TSelectorSource, object>> _valueSelector;
    private readonly Func<TSelectorSource, object>? _valueDelegate;

    protected BasePlaylistViewColumn(
        string id,
        string header,
        Expression<Func<TSelectorSource, object>> valueSelector,
        Expression<Func<TSelectorSource, object>>? sortSelector = null,
        Expression<Func<TSelectorSource, object>>? alternateDisplayInFilterSelector = null,
        Func<object, object, ValidationResult>? validation = null) : base(id, header, validation)

    {
        _valueSelector = valueSelector;
        // Compiled once here, so GetValue does not rebuild the expression for every row.
        _valueDelegate = _valueSelector.Compile();
        // The value selector's property name becomes DataPath, and through it DataPropertyName
        // unless that is overridden. The sort and filter paths are set only when their selectors
        // are given.
        DataPath = Resolve(_valueSelector);
        if (sortSelector != null)
        {
            SortingColumnPath = Resolve(sortSelector);
        }

        if (alternateDisplayInFilterSelector != null)
        {
            DisplayInFilterColumnPath = Resolve(alternateDisplayInFilterSelector);
        }
    }
    
    /// <summary>
    /// Returns the name of the last property the lambda reads. For example, x =&gt; x.Title gives
    /// "Title", and x =&gt; x.A.B gives "B". A value-type property wrapped in a boxing conversion
    /// is unwrapped first. A null expression, or any other body such as a method call, throws
    /// NotSupportedException.
    /// </summary>
    string Resolve(Expression<Func<TSelectorSource, object>> propertyExpression)
    {
        var me = propertyExpression?.Body as MemberExpression;
        if (me == null && propertyExpression != null)
        {
            me = (propertyExpression.Body as UnaryExpression)?.Operand as MemberExpression;
        }
        if (me == null)
        {
            throw new NotSupportedException("Invalid lambda. Expected property");
        }

        return me.Member.Name;
    }
        
    public override object? GetValue(IPlaylistViewColumnSelectorSource source)
    {
        // Throws InvalidCastException when the source is not a TSelectorSource.
        var typedSource = (TSelectorSource) source;
        return _valueDelegate?.Invoke(typedSource);
    }
}

/// <summary>
/// Column over playlist rows that reads its values directly from each row.
/// </summary>
public class PlaylistViewColumn : BasePlaylistViewColumn<IPlaylistViewColumnContent>
{
    public PlaylistViewColumn(
        string id,
        string header,
        Expression<Func<IPlaylistViewColumnContent, object>> valueSelector,
        Expression<Func<IPlaylistViewColumnContent, object>>? sortSelector = null,
        Expression<Func<IPlaylistViewColumnContent, object>>? alternateDisplayInFilterSelector = null,
        Func<object, object, ValidationResult>? validation = null)
        : base(id, header, valueSelector, sortSelector, alternateDisplayInFilterSelector, validation)

    {
    }

    /// <summary>
    /// The row serves as its own selector source.
    /// </summary>
    public override IPlaylistViewColumnSelectorSource GetSelectorSource(IPlaylistViewColumnContent row)
    {
        return row;
    }
}
