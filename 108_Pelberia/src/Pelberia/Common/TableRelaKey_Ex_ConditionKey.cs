/*
 * Sort key for TableRelaKey_Ex_Conditions, built from a condition order and a PkFieldEname; the
 * base Id takes the condition order.
 */
namespace Pelberia.Common
{
    [System.Serializable]
    internal class TableRelaKey_Ex_ConditionKey : KeyBase
    {
        /// <summary>
        /// These fields are public as well as exposed through properties. Changing them after the
        /// key is in a SortedList leaves its entry at the old sorted position.
        /// </summary>
        public int conditionOrder;
        public string pkFieldEname;

        public int ConditionOrder
        {
            get { return conditionOrder; }
            set { conditionOrder = value; }
        }

        public string PkFieldEname
        {
            get { return pkFieldEname; }
            set { pkFieldEname = value; }
        }

        public TableRelaKey_Ex_ConditionKey(int conditionOrder, string pkFieldEname)
            : base(conditionOrder)
        {
            this.conditionOrder = conditionOrder;
            this.pkFieldEname = pkFieldEname;
        }
    }

}
