/*
 * Plain data holder for one service condition. It ties a ServiceId to a table and a field, each
 * given by id and by its Ename, together with a comparison value and expression, an order, a row
 * and cell position, and a SQL condition string. It contains no logic.
 */
namespace Pelberia.Common
{
    public class ServiceCondition
    {
        public ServiceCondition()
        {}
        /// <summary>
        /// Nothing initializes these fields, so the string properties return null and the int
        /// properties return 0 until they are set.
        /// </summary>
        private string serviceId;
        private string tableId;
        private string tableEname;
        private string fieldId;
        private string fieldEname;
        private int order;
        private string comparerValue;
        private string comparerExPress;
        private int rowNum;
        private int cellNum;
        private string sqlCondition;

        //增加列
        public string ServiceId
        {
            get { return serviceId; }
            set { serviceId = value; }
        }
        public string TableId
        {
            get { return tableId; }
            set { tableId = value; }
        }
        public string TableEname
        {
            get { return tableEname; }
            set { tableEname = value; }
        }
        public string FieldId
        {
            get { return fieldId; }
            set { fieldId = value; }
        }
        public string FieldEname
        {
            get { return fieldEname; }
            set { fieldEname = value; }
        }
        public int Order
        {
            get { return order; }
            set { order = value; }
        }
        public string ComparerValue
        {
            get { return comparerValue; }
            set { comparerValue = value; }
        }
        public string ComparerExPress
        {
            get { return comparerExPress; }
            set { comparerExPress = value; }
        }
        public int RowNum
        {
            get { return rowNum; }
            set { rowNum = value; }
        }
        public int CellNum
        {
            get { return cellNum; }
            set { cellNum = value; }
        }
        /// <summary>
        /// The property is spelled SqlCondtion while its field is sqlCondition; callers must use
        /// the property's spelling.
        /// </summary>
        public string SqlCondtion
        {
            get { return sqlCondition; }
            set { sqlCondition = value; }
        }
    }
}
