/*
 * A folder of editor content: its content kind, title, creation time, parent folder, the list of
 * contained document references and display order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    public sealed class EditorFolder : ApiEntity
    {
        public EditorFolderContentType ContentType { get; set; }
        public string Title { get; set; }
        public DateTime Created { get; set; }
        public DocumentRef ParentFolder { get; set; }
        public List<DocumentRef> Content { get; set; }
        public int Order { get; set; }
    }
}
