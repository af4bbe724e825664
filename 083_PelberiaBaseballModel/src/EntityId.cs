/*
 * Identifier with a string Id and a numeric Iid, where equality, hashing and ordering use only Id,
 * ordinally and ignoring case. So "Abc" with Iid 1 equals "ABC" with Iid 2. Empty is the default
 * value, with a null Id. A null or empty string converts implicitly to Empty, and any other string
 * to an identifier with Iid 0.
 */
using System;
using Pelberia.Common;
using StringComparer = System.StringComparer;

namespace Pelberia.Baseball.Model
{
    public readonly struct EntityId : IEquatable<EntityId>, IComparable<EntityId>
    {
        public static readonly EntityId Empty;

        public EntityId(string id, uint iId = 0)
        {
            ModelContract.RequiresArgumentNotNull(!string.IsNullOrEmpty(id), nameof(id));

            Id = id;
            Iid = iId;
        }

        public bool IsEmpty => this == Empty;

        public string Id { get; }

        public uint Iid { get; }

        public bool Equals(EntityId other)
        {
            return string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if(obj is EntityId eId)
                return Equals(eId);

            return false;
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Id ?? string.Empty);
        }

        public static bool operator ==(EntityId left, EntityId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(EntityId left, EntityId right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return $"Id: {Id}, Iid: {Iid}";
        }

        public int CompareTo(EntityId other)
        {
            // The check passes other != default to ModelContract, which is false when other is
            // Empty.
            ModelContract.RequiresArgumentNotNull(other != default, nameof(other));

            return string.Compare(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        }

        public static implicit operator string(EntityId id) => id.Id;

        public static implicit operator uint(EntityId id) => id.Iid;

        /// <summary>
        /// The cast has no range check, so in an unchecked context an Iid above int.MaxValue comes
        /// out negative.
        /// </summary>
        public static implicit operator int(EntityId id) => (int)id.Iid;

        public static implicit operator EntityId(string id) => string.IsNullOrEmpty(id) ? Empty : new EntityId(id);
    }
}
