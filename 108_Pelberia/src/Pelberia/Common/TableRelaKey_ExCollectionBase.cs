/*
 * Abstract TableRelaKey_Ex collection kept in a SortedList under keys chosen by the subclass.
 * CreateComparer is called from this constructor, so its override cannot rely on subclass fields.
 */
using System;
using System.Collections;
namespace Pelberia.Common
{
    [Serializable]
    public abstract class TableRelaKey_ExCollectionBase
    {
        private SortedList innerList;
        protected abstract KeyBase CreateKey(TableRelaKey_Ex obj);
        protected abstract IComparer CreateComparer();

        public TableRelaKey_ExCollectionBase()
        {
            innerList = new SortedList(CreateComparer());
        }

        public IEnumerator GetEnumerator()
        {
            return innerList.Values.GetEnumerator();
        }

        public int Count
        {
            // Counts the entries added so far; an Add rejected for a duplicate key adds nothing.
            get { return innerList.Count; }
        }

        public void Add(KeyBase key, TableRelaKey_Ex obj)
        {
            innerList.Add(key, obj);
        }
    }
}
