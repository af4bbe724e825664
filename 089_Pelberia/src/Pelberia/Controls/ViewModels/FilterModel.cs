/*
 * Saved filter: an operator option plus selections; Empty is Or with no selections.
 */
using System;

namespace Pelberia.Controls.ViewModels;

public record FilterModel(FilterOperatorOption FilterOperatorOption, SelectionModel[] Selections)
{
    public static FilterModel Empty { get; } = new(FilterOperatorOption.Or, Array.Empty<SelectionModel>());
}
