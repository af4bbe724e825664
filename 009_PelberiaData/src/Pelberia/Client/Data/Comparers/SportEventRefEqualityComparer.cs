/*
 * Equality comparer for SportEventRef. It matches references on Id (ignoring case), Iid, Type and
 * the sport's Id, and it hashes the same four fields in the same way.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Sport;

namespace Pelberia.Client.Data.Comparers
{
    public class SportEventRefEqualityComparer : EqualityComparer<SportEventRef>
    {
        public static SportEventRefEqualityComparer Instance = new SportEventRefEqualityComparer();


        public override bool Equals(SportEventRef x, SportEventRef y)
        {
            // Two nulls are unequal, and references match when all hashed fields match.
            if (x == null || y == null) return false;
            return string.Equals(x.Id, y.Id, StringComparison.OrdinalIgnoreCase)
                && object.Equals(x.Iid, y.Iid)
                && object.Equals(x.Type, y.Type)
                && object.Equals(x.Sport?.Id, y.Sport?.Id);
        }

        public override int GetHashCode(SportEventRef obj)
        {
            HashCode hashCode = new HashCode();

            // Id is hashed with the case-insensitive comparer, so "ABC" and "abc" hash alike and
            // still compare equal in Equals.
            hashCode.Add(obj.Id, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(obj.Iid);
            hashCode.Add(obj.Type);
            // A null Sport adds a null, so two refs without a sport stay hash-compatible and equal
            // on that field.
            hashCode.Add(obj.Sport?.Id);

            return hashCode.ToHashCode();
        }
    }
}
