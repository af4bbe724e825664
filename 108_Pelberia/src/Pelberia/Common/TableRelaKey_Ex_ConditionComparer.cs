/*
 * Sorts TableRelaKey_Ex_ConditionKey objects by ConditionOrder, then by PkFieldEname. Keys (1,"b")
 * and (1,"a") tie on order, so "a" comes first, while (0,"z") precedes both.
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
    [Serializable]
    public class TableRelaKey_Ex_ConditionComparer : IComparer
    {
        #region IComparer 成员

        public int Compare(object x, object y)
        {
            TableRelaKey_Ex_ConditionKey a = (TableRelaKey_Ex_ConditionKey)x;
            TableRelaKey_Ex_ConditionKey b = (TableRelaKey_Ex_ConditionKey)y;
            int conditionOrder = a.ConditionOrder.CompareTo(b.ConditionOrder);
            if (conditionOrder == 0)
                return a.PkFieldEname.CompareTo(b.PkFieldEname);
            else
                return conditionOrder;
        }

        #endregion
    }
}
