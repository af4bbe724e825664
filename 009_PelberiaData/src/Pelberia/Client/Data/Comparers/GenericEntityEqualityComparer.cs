using System;
using System.Collections.Generic;
using Pelberia.Data;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Client.Data.Comparers
{    
    public class GenericEntityEqualityComparer<T> : EqualityComparer<T>
    {
        public override bool Equals(T x, T y)
        {
            if (x == null || y == null) return false;
            // Equality compares Id and Iid (or the entity's own Equals), and null on either side
            // is never equal, not even two nulls.
            if (GetHashCode(x) != GetHashCode(y)) return false;
            if (x is IDocument dx && y is IDocument dy)
                return dx.Id == dy.Id && object.Equals(dx.Iid, dy.Iid);
            if (x is DocumentRef rx && y is DocumentRef ry)
                return rx.Id == ry.Id && object.Equals(rx.Iid, ry.Iid);
            return x.Equals(y);
        }

        public override int GetHashCode(T obj)
        {
            if (obj == null)
                return -1;

            if (obj is IDocument document)
            {
                // Every document without an Id hashes to -1; Equals still compares their Id and
                // Iid.
                if (string.IsNullOrEmpty(document.Id))
                    return -1;

                return (document.Id?.GetHashCode() ?? 0) ^ document.Iid.GetHashCode();
            }
            else if(obj is DocumentRef documentRef)
            {
                if (string.IsNullOrEmpty(documentRef.Id))
                    return -1;

                return (documentRef.Id?.GetHashCode() ?? 0) ^ documentRef.Iid.GetHashCode();
            }
            else if(obj is IDataEntity dataEntity)
            {
                // Other data entities fall back to their own hash.
                return dataEntity.GetHashCode();
            }
            // Any other type throws here, and so does Equals, since it goes through this method.
            throw new NotSupportedException($"Generic comparer doesn't suppport {typeof(T)}");
        }
    }
}
