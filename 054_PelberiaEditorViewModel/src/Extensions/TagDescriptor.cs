using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Extensions
{
    /// <summary>
    /// Describes an event tag together with its tag definition and hierarchy.
    /// </summary>
    public class TagDescriptor
    {
        /// <summary>
        /// Tag event that is tagable in the specific <see>
        ///     <cref>TaggingViewModel</cref>
        /// </see>
        /// .
        /// </summary>
        public EventTag Event { get; }

        /// <summary>
        /// <see cref="TagDefinition"/>.
        /// </summary>
        public TagDefinition Definition { get; }

        /// <summary>
        /// Tag level in taggin panel.
        /// </summary>
        public int TagLevel { get; }

        /// <summary>
        /// Tag hierarchy <see cref="Event"/>.
        /// </summary>
        public TagHierarchy Hierarchy { get; }

        public TagDescriptor(EventTag @event, TagDefinition definition)
        {
            Event = @event;
            Definition = definition;

            // A null definition gives tag level 0.
            this.TagLevel = this.Definition?.Level ?? 0;
        }

        public TagDescriptor(EventTag @event, TagDefinition definition, TagHierarchy hierarchy) : this(@event, definition)
        {
            Hierarchy = hierarchy;

            // A user tag under a non-editable hierarchy sits one level below its definition; for
            // example, definition level 2 gives tag level 3. Event must not be null once both
            // hierarchy and definition are given.
            if (Hierarchy != null && Definition != null 
                && !Hierarchy.IsEditable 
                && Event.IsUserTag)
            {
                this.TagLevel = Definition.Level + 1;
            }
        }
    }
}
