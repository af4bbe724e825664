using System;

namespace Pelberia.Common
{
	/// <summary>
	/// Sort key of a <see cref="Storage"/> in <see cref="Storages"/>: its order, then its creation
	/// time (Cjsj), then its identifier.
	/// </summary>
	[Serializable]
	internal class StorageKey : KeyBase
	{
		public StorageKey(string storageId, int order, DateTime cjsj) : base(order)
		{
			StorageId = storageId;
			Order = order;
			Cjsj = cjsj;
		}

		public string StorageId { get; }

		public int Order { get; }

		public DateTime Cjsj { get; }
	}

	[Serializable]
	public class StorageComparer : System.Collections.IComparer
	{
		public int Compare(Object x, Object y)
		{
			StorageKey a = (StorageKey)x;
			StorageKey b = (StorageKey)y;
			int compareResult = a.Order.CompareTo(b.Order);
			if (compareResult == 0)
				compareResult = a.Cjsj.CompareTo(b.Cjsj);
			if (compareResult == 0)
				compareResult = string.CompareOrdinal(a.StorageId, b.StorageId);
			return compareResult;
		}
	}
}
