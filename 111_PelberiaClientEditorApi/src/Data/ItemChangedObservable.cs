/*
 * Extends ObservableCollection so that insert, remove, set and clear each raise one parameterless
 * ItemChanged, after the base collection has raised its own CollectionChanged. Moving an item goes
 * through MoveItem, which is not overridden, so Move raises no ItemChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pelberia.Client.Editor.Api.Data
{
	public class ItemChangedObservable<T> : ObservableCollection<T>
	{
		public delegate void ItemChangedDelegate();
		public event ItemChangedDelegate ItemChanged;

		public ItemChangedObservable() : base() { }

		/// <summary>
		/// Items passed here are copied in before any handler can subscribe, so they raise no
		/// ItemChanged.
		/// </summary>
		public ItemChangedObservable(IEnumerable<T> tags) : base(tags) { }

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (this.ItemChanged != null) this.ItemChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			if (this.ItemChanged != null) this.ItemChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			if (this.ItemChanged != null) this.ItemChanged();
		}

		protected override void SetItem(int index, T item)
		{
			base.SetItem(index, item);
			if (this.ItemChanged != null) this.ItemChanged();
		}
	}
}
