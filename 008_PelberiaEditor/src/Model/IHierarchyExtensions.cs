/*
 * Gives hierarchies a flat, depth-first index. The root is 0, and each child of type THierarchy
 * gets the next number, with its whole subtree numbered before its next sibling. When
 * countCollapsed is false, the children of a collapsed item are neither counted nor searched. For
 * example, with a root whose children are A (with child A1) and B, A is 1, A1 is 2 and B is 3. If
 * A is collapsed, B becomes 2.
 */
using System;
using System.Linq;

namespace Pelberia.Editor.Model
{
	public static class IHierarchyExtensions
	{
		private class FlatIndex<THierarchy>
		where THierarchy : IHierarchy
		{
			public THierarchy Item { get; private set; }
			public int Index { get; private set; }

			public FlatIndex(THierarchy item, int index)
			{
				Item = item;
				Index = index;
			}
		}

		public static THierarchy GetItemAt<THierarchy>(this THierarchy hierarchy, int flatIndex, bool countCollapsed = true)
			where THierarchy : IHierarchy
		{
			// Gives default when no item has that index, such as an index that is negative or past
			// the end.
			var found = hierarchy.FlatIndexOf<THierarchy>((_, index) => index == flatIndex, countCollapsed);
			return found != null ? found.Item : default;
		}

		/// <summary>
		/// Matches with Equals and returns -1 when no item matches.
		/// </summary>
		public static int FlatIndexOf<THierarchy, T>(this THierarchy hierarchy, THierarchy item, bool countCollapsed = true)
			where THierarchy : IHierarchy => hierarchy.FlatIndexOf<THierarchy>((x, _) => x.Equals(item), countCollapsed)?.Index ?? -1;

		public static int FlatIndexOf<THierarchy>(this THierarchy hierarchy, Func<THierarchy, bool> predicate, bool countCollapsed = true)
			where THierarchy : IHierarchy => hierarchy.FlatIndexOf<THierarchy>((x, _) => predicate(x), countCollapsed)?.Index ?? -1;

		private static FlatIndex<THierarchy> FlatIndexOf<THierarchy>(this THierarchy hierarchy, Func<THierarchy, int, bool> predicate, bool countCollapsed = true)
			where THierarchy : IHierarchy
		{
			int sum = 0;
			// The counter is passed by ref, so numbering continues across sibling subtrees.
			return _FlatIndexOf(predicate, hierarchy, countCollapsed, ref sum);
		}

		private static FlatIndex<THierarchy> _FlatIndexOf<THierarchy>(Func<THierarchy, int, bool> predicate, IHierarchy rootItem, bool countCollapsed, ref int sum)
			where THierarchy : IHierarchy
		{
			// The predicate is checked before the collapsed test, so a collapsed item itself can
			// still be found.
			if (rootItem is THierarchy thierarchy && predicate(thierarchy, sum))
				return new FlatIndex<THierarchy>(thierarchy, sum);

			if (!countCollapsed && rootItem is ICollapsibleHierarchy collapsibleHierarchy && collapsibleHierarchy.IsCollapsed)
				return null;

            // Children of other types are skipped and take no index.
            foreach (var childTagBox in rootItem.OfType<THierarchy>())
            {
                // The counter moves on before each child is visited, so the child gets the next
                // flat index.
                sum++;
                var res = _FlatIndexOf(predicate, childTagBox, countCollapsed, ref sum);
                if (res != null) return res;
            }

            return null;
		}
	}
}
