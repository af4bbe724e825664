/*
 * An entity with an ID and a name fixed at construction.
 */
namespace TelvaRia.Model
{
    public class BasicMoniker : Entity
    {
        public BasicMoniker(EntityId id, string name) : base(id)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
