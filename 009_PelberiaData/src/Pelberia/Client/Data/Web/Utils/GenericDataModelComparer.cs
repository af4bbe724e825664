/*
 * Equality comparer for IDocument and DocumentRef. Two items match when they are the same
 * instance, or when both are non-null, of exactly the same runtime type, with equal Id (ignoring
 * case) and equal Iid.
 */
using LanvaLix;
using System;
using System.Collections.Generic;

namespace Pelberia.Client.Data.Web.Utils
{
    internal class GenericDataModelComparer : IEqualityComparer<IDocument>, IEqualityComparer<DocumentRef>
    {
        public bool Equals(IDocument x, IDocument y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;

            // Exact type match, so a derived instance never equals a base instance, even when Id
            // and Iid are the same.
            if (x.GetType() != y.GetType())
                return false;

            return string.Equals(x.Id, y.Id, System.StringComparison.OrdinalIgnoreCase)
                && x.Iid == y.Iid;
        }


        public bool Equals(DocumentRef x, DocumentRef y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x is null || y is null)
                return false;

            if (x.GetType() != y.GetType())
                return false;

            return string.Equals(x.Id, y.Id, System.StringComparison.OrdinalIgnoreCase)
                && x.Iid == y.Iid;
        }

        /// <summary>
        /// The hash leaves out the runtime type. Equal items still hash alike, because Id is hashed
        /// case-insensitively to match Equals.
        /// </summary>
        public int GetHashCode(IDocument obj)
        {
            HashCode hash = new HashCode();
            hash.Add(obj.Id, System.StringComparer.OrdinalIgnoreCase);
            hash.Add(obj.Iid);
            return hash.ToHashCode();
        }

        public int GetHashCode(DocumentRef obj)
        {
            HashCode hash = new HashCode();
            hash.Add(obj.Id, System.StringComparer.OrdinalIgnoreCase);
            hash.Add(obj.Iid);
            return hash.ToHashCode();
        }
    }
}
