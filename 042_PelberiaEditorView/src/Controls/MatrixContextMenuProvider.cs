/*
 * Supplies the right-click context menu for a matrix drawn on a Skia surface inside a grid.
 * ShouldOpenMenuOnRightClick decides from a hit test whether a menu applies. OnContextMenuOpening
 * selects at the click position. GetMenuControl builds a menu view model through the dependency
 * injection container and turns its items into a control. The panel view model passed in is handed
 * on to every menu view model this class creates.
 */
using Avalonia.Controls;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Model.Services;
using Pelberia.Editor.ViewModel.Matrix;
using Pelberia.Editor.View.Services;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Client.Controls.Avalonia.ViewHosts;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Controls.Matrix;


namespace Pelberia.Editor.View.Controls
{
	internal class MatrixContextMenuProvider : BaseSkiaContextMenuProvider
	{
		private readonly Matrix _matrix;
		private readonly MatrixPanelViewModel _matrixPanel;
		private readonly IContextMenuService _contextMenuService;
		private readonly IDependencyInjectionContainer _diContainer;


		public MatrixContextMenuProvider(Matrix matrix,
		                                 Grid matrixFrame,
		                                 MatrixPanelViewModel matrixPanel,
		                                 IContextMenuService contextMenuService,
		                                 IDependencyInjectionContainer diContainer) : base(matrixFrame)
		{
			_matrix = matrix;
			_contextMenuService = contextMenuService;
			_diContainer = diContainer;
			_matrixPanel = matrixPanel;
		}

		public override void OnContextMenuOpening(MouseEventData rightClickData, object itemHit)
		{
			// Selects whatever lies under the click, so the menu's commands act on the item that
			// was right-clicked.
			_matrix.TrySelect(rightClickData);
		}

		public async override Task<Control> GetMenuControl(MouseEventData rightClickData, object itemHit)
		{
			// A fresh view model is created for each opening and given the matrix panel, so menu
			// state isn't shared between openings.
			var menuModel = _diContainer.CreateInstance<MatrixContextMenuViewModel>(_matrixPanel);

			var t = _contextMenuService.CreateContextMenuWithCustomViews(menuModel.MenuItems);
			// Sets the view model as the data context, so bindings in the custom item views
			// resolve against it.
			t.DataContext = menuModel;
			return t;
		}

		public override bool ShouldOpenMenuOnRightClick(MouseEventData rightClickData, out object itemHit)
		{
			itemHit = _matrix.GetDataItemHit(rightClickData);
			// No menu opens when the click hits no data item.
			return itemHit != null;
		}
	}
}
