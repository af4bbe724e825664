/*
 * Record with settable properties, an optional view type and column id plus a filter option;
 * equality and hashing cover all three, so mutating one changes both.
 */
using Pelberia.Controls;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Model.Configuration;
public record FilterOperator {
    public PresentationViewType? View { get; set; }
    public string? ColumnId { get; set; }
    public FilterOperatorOption Option { get; set; }
}
