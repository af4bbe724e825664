/*
 * Builds an incident view model from an optional clip row, an optional group row and an optional
 * source tag; any of them may be null.
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    internal delegate CustomerClipIncidentViewModel CreateIncidentViewModelDelegate(CustomerClipRowBaseViewModel? data, RowViewModel? groupRow, EventTag? sourceTag);
}
