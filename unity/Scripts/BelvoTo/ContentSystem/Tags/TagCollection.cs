namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>The names of the tag collections the content browsers and uploaders keep.</summary>
    public static class TagCollection
    {
        /// <summary>The tags the user picked for what they upload or filter by.</summary>
        public const string Selected = "Selected";
        public const string SELECTED_TAGS = Selected;
        /// <summary>The tags offered to pick from.</summary>
        public const string List = "List";
        /// <summary>Tags filtering a browser for the moment.</summary>
        public const string TEMP_FILTER_TAGS = "TempFilter";
    }

    /// <summary>A tag in one of the collections of its manager.</summary>
    public class TagContainer
    {
        private readonly TagCollectionManager _manager;

        public TagContainer(TagCollectionManager manager, string tag, string collection)
        {
            _manager = manager;
            Tag = tag;
            Collection = collection;
        }

        public string Tag { get; }
        public string Collection { get; internal set; }

        /// <summary>Moves the tag to that collection (e.g. picks it: <see cref="TagCollection.SELECTED_TAGS"/>).</summary>
        public void SetTagState(string collection)
        {
            _manager.AddTag(Tag, collection);
        }
    }
}
