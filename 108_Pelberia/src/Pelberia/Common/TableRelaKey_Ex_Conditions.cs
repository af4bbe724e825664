/*
 * Concrete TableRelaKey_Ex collection ordered by TableRelaKey_Ex_ConditionComparer.
 * Add(TableRelaKey_Ex) derives the key from the item's ConditionOrder and PkFieldEname, so a
 * second item sharing both values makes Add throw.
 */
using System;
namespace Pelberia.Common
{
    [Serializable]
    public class TableRelaKey_Ex_Conditions : TableRelaKey_ExCollectionBase
    {
        protected override System.Collections.IComparer CreateComparer()
        {
            return new TableRelaKey_Ex_ConditionComparer();
        }

        public void Add(TableRelaKey_Ex tableRelaKey_Ex)
        {
            KeyBase key = CreateKey(tableRelaKey_Ex);
            this.Add(key, tableRelaKey_Ex);
        }

        protected override KeyBase CreateKey(TableRelaKey_Ex obj)
        {
            return new TableRelaKey_Ex_ConditionKey(obj.ConditionOrder, obj.PkFieldEname);
        }
    }
}
