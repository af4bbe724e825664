/*
 * Holds Storage objects in a keyed base collection: Add builds each item's key from its StorageId,
 * Order and Cjsj, and CreateComparer hands the base class a StorageComparer.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Pelberia.Common
{
    /// <summary>
    /// <see cref="Storage"/> 集合
    /// </summary>
    [Serializable()]
    public class Storages: StorageCollectionBase
    {
        #region 方法
        protected override IComparer CreateComparer()
        {
            // A new comparer object is returned on each call.
            return new StorageComparer();
        }

        /// <summary>
        /// 增加一个 <see cref="Storage"/> 类到 <see cref="Storages"/>集合的尾部
        /// </summary>
        /// <param name="storage">要增加到本对象集合尾部的对象。</param>
        public void Add(Storage storage)
        {
            // The key is derived from the item itself, so callers pass only the Storage.
            Pelberia.Common.KeyBase key = CreateKey(storage);
            this.Add(key, storage);
        }


        protected override KeyBase CreateKey(Storage obj)
        {
            // A null storage throws here when its StorageId is read.
            return new StorageKey(obj.StorageId, obj.Order, obj.Cjsj);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public Storages()
            : base()
        {
        }
        #endregion
    }
}
