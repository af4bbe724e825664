using System.Collections;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

/// <summary>
/// A column filter over a property that holds many values of <typeparamref name="T"/> per row (the
/// tags of a clip, its flags): the derived filter lists the values and tells which ones a row has.
/// </summary>
public abstract class EnumerablePropertyFilterViewModel<T> : PropertyFilterViewModel
{
    protected EnumerablePropertyFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider)
        : base(source, propertyName, filterOptionsProvider)
    {
    }
}
