/*
 * Audio content settings whose content group depends on one flag: the audio group by default, or
 * the voice group when the audio is generated from text.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine.Rendering;
using Newtonsoft.Json;

namespace Pelberia.Common.Procedures
{
    [DisplayTitle("Audio", "AudioContent")]
    public class AudioContentConfiguration : BaseContentConfiguration
    {
        /// <summary>
        /// Not shown in the editor, but it decides which group GetContentGroup returns.
        /// </summary>
        [HideInEditor]
        public bool GenerateFromText;
        
        public override LocalizedBundle.ContentGroupId GetContentGroup()
        {
            if (!GenerateFromText)
            {
                return LocalizedBundle.ContentGroupId.Audio;
            }
            else
            {
                return LocalizedBundle.ContentGroupId.Voice;
            }
        }
    }
    
}
