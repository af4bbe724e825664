/*
 * A folder of edits for one sport and edit type, with title, creation time and parent folder.
 */
using Newtonsoft.Json;
using System;

namespace LanvaLix.Editor
{
    public class EditsFolder : ApiEntity
    {
        public DocumentRef Sport { get; set; }
        public EditType EditType { get; set; }
        public string Title { get; set; }
        public DateTime Created { get; set; }
        public DocumentRef ParentFolder { get; set; }
    }
}
