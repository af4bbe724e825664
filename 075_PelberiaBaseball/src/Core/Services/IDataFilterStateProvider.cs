using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

public interface IDataFilterStateProvider {
   IStateMessage<DataFilterMenuItem> SelectedMenu { get; }
   /// <summary>
   /// ChangePlayer and ResetFilter carry no payload; subscribers only learn that the event
   /// happened.
   /// </summary>
   IStateMessage ChangePlayer { get; }

   /// <summary>
   /// Cancels the currently applied filter
   /// </summary>
   IStateMessage<bool> CancelFilter { get; }

   /// <summary>
   /// Applies a filter using its dependent members
   /// </summary>
   IStateMessage<DataFilterMenuItem> ApplyFilter { get; }
   IStateMessage<DataFilterMenuItem, IDataFilter> BeginEdit { get; }
   IStateMessage<DataFilterMenuItem, DataFilter> CompleteFilter { get; }
   IStateMessage<DataFilter> BeginLoadData { get; }
   IStateMessage<DataFilter> EndLoadData { get; }
   /// <summary>
   /// The payload here may be null, so subscribers must handle a null filter.
   /// </summary>
   IStateMessage<DataFilter?> FilterApplied { get; }
   IStateMessage ResetFilter { get; }
}
