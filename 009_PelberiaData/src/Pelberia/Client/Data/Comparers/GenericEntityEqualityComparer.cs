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
            // Equality rests on hash values alone, and null on either side is never equal, not
            // even two nulls.
            return GetHashCode(x) == GetHashCode(y);
        }

        public override int GetHashCode(T obj)
        {
            if (obj == null)
                return -1;

            if (obj is IDocument document)
            {
                // Every document without an Id hashes to -1, so such documents all compare equal
                // to one another.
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
