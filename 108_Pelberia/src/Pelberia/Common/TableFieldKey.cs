/*
 * Sort key for TableFields that pairs a field's Order with its TableId. The base Id is set to the
 * order value, and only the comparer reads the two properties.
 */
using System;
namespace Pelberia.Common
{
    [Serializable]
	internal class TableFieldKey : KeyBase
    {
        private int order;
		private string tableId;
        public TableFieldKey(int order,string tableId) : base(order)
		{
			this.order = order;
			this.tableId = tableId;
		}

        public int Order
        {
            get { return order; }
            set { order = value; }
        }
		public string TableId
		{
			get { return tableId; }
			set { tableId = value; }
		}
    }
}
