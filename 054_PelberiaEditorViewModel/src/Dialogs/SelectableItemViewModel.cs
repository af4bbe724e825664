/*
 * Wraps an arbitrary item with a fixed description and date, and holds a settable error message
 * from which the read-only HasError flag is derived reactively.
 */
#region Using Directives

using System;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.Timeline;

#endregion

namespace Pelberia.Editor.ViewModel.Dialogs;

public partial class SelectableItemViewModel : ViewModelWithSubscriptions
{
    [Reactive]
    public partial string? ErrorMessage { get; set; }

    public string Description { get; }

    public DateTime Date { get; }

    private readonly ObservableAsPropertyHelper<bool> _hasErrorHelper;

    public bool HasError => _hasErrorHelper.Value;

    public object Item { get; }

    public SelectableItemViewModel(object item, string description, DateTime date)
    {
        Item = item;

        Description = description;

        Date = date;

        // HasError is true for any non-null message and false again once ErrorMessage returns to
        // null; the helper raises change notifications for HasError so bindings follow.
        _hasErrorHelper = this.WhenAnyValue(x => x.ErrorMessage)
            .Select(message => message != null)
            .ToProperty(this, x => x.HasError);
    }
}
