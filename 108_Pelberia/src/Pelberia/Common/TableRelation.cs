/*
 * Plain data holder describing a relation between two tables, each given by an id, a name and a
 * relation field, plus a condition string and an order. It contains no logic.
 */
namespace Pelberia.Common
{
    public class TableRelation
    {
        public TableRelation()
        {}
        private string tableId;
        private string table1Id;
        private string table2Id;        
		/// <summary>
		/// TableRelations sorts relations by Order and then by Table1EName, so those two values
		/// together must be unique within one TableRelations.
		/// </summary>
		private string table1EName;
		private string table2Ename;
        private string table1RelationFiled;
        private string table2RelationFiled;
        private string conditionRelation;
        private int order;

        //增加列
        public string TableId
        {
            get { return tableId; }
            set { tableId = value; }
        }
		public string Table1Id
		{
			get { return table1Id; }
			set { table1Id = value; }
		}
		public string Table2Id
		{
			get { return table2Id; }
			set { table2Id = value; }
		}

        public string Table1EName
        {
            get { return table1EName; }
            set { table1EName = value; }
        }
        public string Table2Ename
        {
            get { return table2Ename; }
            set { table2Ename = value; }
        }
        public string Table1RelationFiled
        {
            get { return table1RelationFiled; }
            set { table1RelationFiled = value; }
        }
        public string Table2RelationFiled
        {
            get { return table2RelationFiled; }
            set { table2RelationFiled = value; }
        }
        public string ConditionRelation
        {
            get { return conditionRelation; }
            set { conditionRelation = value; }
        }
        /// <summary>
        /// Order defaults to 0, so relations added without setting it are ordered by Table1EName
        /// alone.
        /// </summary>
        public int Order
        {
            get { return order; }
            set { order = value; }
        }
    }
}
