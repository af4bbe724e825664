/*
 * An API entity that gives a tag a name, description and type.
 */
namespace LanvaLix.Operations
{
    public class Tag : ApiEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public TagType TagType { get; set; }
    }
}
