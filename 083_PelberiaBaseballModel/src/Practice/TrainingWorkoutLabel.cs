/*
 * A named training workout label with an optional group, an owner and a list of child labels,
 * forming a tree. The shorter constructors pass EntityId.Empty, and a null group when none is
 * given, to the full constructor.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Practice
{
    public class TrainingWorkoutLabel : Entity
    {
        public TrainingWorkoutLabel(string name, OwnerInfo owner) : this(EntityId.Empty, name, null, owner)
        {
        }

        public TrainingWorkoutLabel(string name, string group, OwnerInfo owner) : this(EntityId.Empty, name, group,
            owner)
        {
        }

        public TrainingWorkoutLabel(EntityId id, string name, string group, OwnerInfo owner)
        {
            Id = id;
            Children = new List<TrainingWorkoutLabel>();
            Name = name;
            Group = group;
            Owner = owner;
        }

        /// <summary>
        /// Created empty for each instance; the list reference cannot be replaced, but its contents
        /// can be changed.
        /// </summary>
        public List<TrainingWorkoutLabel> Children { get; }
        public string Name { get; set; }
        public string Group { get; set; }
        public OwnerInfo Owner { get; set; }
    }
}
