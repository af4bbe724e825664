/*
 * Named entity keyed by an EntityId, whose Name is never null because null becomes the empty
 * string that ToString returns.
 */
using System;
using Pelberia.Common;

namespace Pelberia.Baseball.Model
{
    public sealed class Sport : Entity
    {
        public Sport(EntityId id, string name) : base(id)
        {
            Name = name ?? String.Empty;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
