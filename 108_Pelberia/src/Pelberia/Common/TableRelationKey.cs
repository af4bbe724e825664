/*
 * Sort key for TableRelations that carries a relation's order, both table names, both relation
 * fields and its condition string; the order is also passed to the base Id.
 */
using System;
namespace Pelberia.Common
{
    [Serializable]
	internal class TableRelationKey : KeyBase
    {
        private int order;
		private string table1Ename;
		private string table2Ename;
        private string table1RelationFiled;
        private string table2RelationFiled;
        private string conditionRelation;
        public TableRelationKey(int order,string table1Ename,string table2Ename,
			string table1RelationFiled,string table2RelationFiled,
			string conditionRelation) : base(order)
		{
			this.order=order;
			this.table1Ename=table1Ename;
			this.table2Ename=table2Ename;

			// The relation fields and the condition are stored but have no accessors, and the
			// comparer reads only Order and Table1Ename.
			this.table1RelationFiled=table1RelationFiled;
			this.table2RelationFiled=table2RelationFiled;
			this.conditionRelation=conditionRelation;
		
		}

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

		public string Table1Ename
		{
			get { return table1Ename; }
			set { table1Ename = value; }
		}

		public string Table2Ename
		{
			get { return table2Ename; }
			set { table2Ename = value; }
		}
    }
}
