using System;

namespace Pelberia.Client.Data.Web.Primitives
{
    /// <summary>
    /// Describes a tagging template: its id, display name, file name and created and updated times.
    /// </summary>
    public class SynergyTaggingTemplateInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        public DateTime Created { get; set; }

        public DateTime Updated { get; set; }
    }
}
