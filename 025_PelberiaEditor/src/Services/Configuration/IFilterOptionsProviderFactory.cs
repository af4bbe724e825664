/*
 * Creates a filter options provider for a given presentation view type.
 */
using Pelberia.Controls;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Services.Configuration;

public interface IFilterOptionsProviderFactory
{
    IFilterOptionsProvider ForView(PresentationViewType view);
}
