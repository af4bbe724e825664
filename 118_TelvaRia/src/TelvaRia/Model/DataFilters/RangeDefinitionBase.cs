/*
 * Integer range filter base: Min and Max bound allowed values, SelectionStart and SelectionEnd
 * hold the chosen span, IsExcluded inverts it; setters notify only on change.
 */
using ReactiveUI;

namespace TelvaRia.Model.DataFilters;

public abstract class RangeDefinitionBase : ReactiveObject
{
    private int _selectionStart,_selectionEnd;
    private int _min, _max;
    private bool _isExcluded;

    public int SelectionStart
    {
        get => _selectionStart;
        set => this.RaiseAndSetIfChanged(ref _selectionStart, value);
    }

    public int SelectionEnd
    {
        get => _selectionEnd;
        set => this.RaiseAndSetIfChanged(ref _selectionEnd, value);
    }

    public int Min
    {
        get => _min;
        set => this.RaiseAndSetIfChanged(ref _min, value);
    }

    public int Max
    {
        get => _max;
        set => this.RaiseAndSetIfChanged(ref _max, value);
    }

    public bool IsExcluded
    {
        get => _isExcluded;
        set => this.RaiseAndSetIfChanged(ref _isExcluded, value);
    }
    
    /// <summary>
    /// Restores the full span, so set Min and Max first; nothing clamps selections within them.
    /// </summary>
    public virtual void Reset()
    {
        SelectionStart = Min;
        SelectionEnd = Max;
        IsExcluded = false;
    }
    
    public override string ToString()
    {
        string exclusionPostfix = IsExcluded ? ", excluded" : string.Empty;
        // Selection 2 to 8 excluded gives "(2 - 8), excluded".
        return $"({SelectionStart} - {SelectionEnd}){exclusionPostfix}";
    }
}
