using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Model.Events
{
    /// <summary>
    /// Defines event args for the import an edit xml event.
    /// </summary>
    public class ImportEditEventArgs
    {
        /// <summary>
        /// filePath is not checked, so null or empty reaches handlers unchanged.
        /// </summary>
        public ImportEditEventArgs(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath { get; }
    }

    /// <summary>
    /// This has the same shape as ImportEditEventArgs but is a separate type, so
    /// ImportTaggingTemplateEvent handlers get their own payload.
    /// </summary>
    public class ImportTaggingTemplateEventArgs
    {
        public ImportTaggingTemplateEventArgs(string filePath)
        {
            // Not validated; null or empty passes through as given.
            FilePath = filePath;
        }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath { get; }
    }

    /// <summary>
    /// Defines an event for import an edit.
    /// </summary>
    public class ImportEditEvent : PubSubEvent<ImportEditEventArgs>
    {
    }

    /// <summary>
    /// Defines an event for browsing for and importing an edit.
    /// </summary>
    public class BrowseAndImportEditEvent : PubSubEvent<System.EventArgs>
    {
    }

    /// <summary>
    /// Defines an event for browsing, with a filter, for an edit to import.
    /// </summary>
    public class BrowseAndImportEditXmlEvent : PubSubEvent<BrowseAndImportEditXmlEventArgs>
    {

    }

    /// <summary>
    /// Defines event arguments for the browse and import xml event.
    /// </summary>
    public class BrowseAndImportEditXmlEventArgs : System.EventArgs
    {
        /// <summary>
        /// EditId is not checked and may be null.
        /// </summary>
        public string EditId { get; }

        public BrowseAndImportEditXmlEventArgs(string editId)
        {
            EditId = editId;
        }
    }

    /// <summary>
    /// Defines an event for import a tagging template.
    /// </summary>
    public class ImportTaggingTemplateEvent : PubSubEvent<ImportTaggingTemplateEventArgs>
    {
    }

    /// <summary>
    /// Defines an event for browsing for and importing a tagging template.
    /// </summary>
    public class BrowseAndImportTaggingTemplateEvent : PubSubEvent<System.EventArgs>
    {
    }

    /// <summary>
    /// This carries no data; subscribers receive plain System.EventArgs.
    /// </summary>
    public class BringToFrontWindowEvent : PubSubEvent<System.EventArgs>
    {
    }
}
