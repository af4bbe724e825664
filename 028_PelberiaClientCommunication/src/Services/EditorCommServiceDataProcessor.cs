/*
 * Binds the generic data processor to the edit model. It wraps the edit and clips in an
 * EditDataModel for the base serializer and reads EditDataModel back. It extends the base file
 * name with ".sstedit".
 */
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Client.Communication.Model;
using LanvaLix.Editor;
using System.Collections.Generic;

namespace Pelberia.Client.Communication.Services
{
    public class EditorCommServiceDataProcessor : CommServiceDataProcessorBase, ICommServiceDataSerializer, ICommServiceDataDeserializer
    {
        public EditorCommServiceDataProcessor() : base() { }
        public EditorCommServiceDataProcessor(string contentSharingRoot) : base(contentSharingRoot) { }

        /// <summary>
        /// Appends the extension to whatever name the base produces.
        /// </summary>
        protected override string GetFileName()
        {
            return base.GetFileName() + ".sstedit";
        }

        /// <summary>
        /// The returned string is what the communication service sends as the "file" query
        /// parameter.
        /// </summary>
        public string Serialize(LanvaLix.Editor.CustomerEdit edit, IEnumerable<LanvaLix.Editor.CustomerClip> clips = null)
        {
            return base.Serialize(new EditDataModel{ Edit = edit, Clips= clips, } );
        }
        public EditDataModel Deserialize(string fileLocation)
        {
            return base.Deserialize<EditDataModel>(fileLocation);
        }
    }
}
