/*
 * ItemsPresenter subclass adding no members, so it behaves exactly like its base.
 */
using Avalonia.Controls.Presenters;

namespace Pelberia.Controls
{
	public class DropDownItemsPresenter : ItemsPresenter
	{
	}
}
