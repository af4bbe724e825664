/*
 * Collapses the expanders inside this control when a data load finishes for the filter its view
 * model shows. The constructor subscribes to the load-ended event through a Splat-resolved
 * service, and attaching to the visual tree sets up the expander query that the handler walks.
 */
using Avalonia.Markup.Xaml;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Splat;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter;

public sealed partial class VisualFilterControl : UserControl
{
	private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

	public VisualFilterControl()
	{
		InitializeComponent();

		var dataFilterStateProvider = Locator.Current.GetService<IDataFilterStateProvider>();
		dataFilterStateProvider?.EndLoadData.Listen(this, OnLoadDataEnded);
	}

	private void OnLoadDataEnded(DataFilter dataFilter)
	{
		// Loads for other filters are ignored; an event before attachment finds _expanders null
		// and does nothing.
		if (DataContext is MultiGameVisualizationViewModel dataContext &&
		    dataContext.Model?.DataFilter == dataFilter)
		{
			if (_expanders is not null)
				foreach (var expander in _expanders)
					expander.IsExpanded = false;
		}
	}

	private System.Collections.Generic.IEnumerable<Expander> _expanders;

	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);

		// OfType is deferred, so the descendants are searched again on each enumeration.
		_expanders = this.GetLogicalDescendants().OfType<Expander>();
	}
}
