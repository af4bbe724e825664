/*
 * A sort behavior whose attach, detach and synchronize calls do nothing, leaving the grid's
 * sorting untouched.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

internal class DefaultSortBehavior : ISortBehavior
{
	public void Attach(GridView gridView)
	{

	}

	public void Detach()
	{

	}

	public void TrySynchronizeSortFromListProxy()
	{

	}
}
