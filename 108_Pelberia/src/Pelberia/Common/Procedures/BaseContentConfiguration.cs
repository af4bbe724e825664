/*
 * Base settings for a piece of content: a file name, a UID and a list of per-locale variant
 * records. Variants are looked up and upserted by their LanguageCode, and the list is created on
 * first write. GetContentGroup throws here, so each kind of content must override it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common.JsonEditor;
using UnityEngine.Rendering;
using Newtonsoft.Json;

namespace Pelberia.Common.Procedures
{
    public class BaseContentConfiguration
    {
        [HideNullOption]
        [NotSearchable]
        public string FileName;

        [JsonIgnore]
        public string CombinedID => FileName + "-" + UID;
        
        [CustomReadOnly(CustomReadOnlyFormat.None)]
        [PreventEdit]
        [HiddenButActive]
        public string UID;
        
        [HiddenButActive]
        public List<VariantInfo> VariantInfos;

        public void SetUID(string uid)
        {
            UID = uid;
        }
    
        /// <summary>
        /// Subclasses must override this; calling the base version throws.
        /// </summary>
        public virtual LocalizedBundle.ContentGroupId GetContentGroup()
        {
            throw new Exception("Not implemented");
        }
        
        public VariantInfo GetVariantInfo(string locale)
        {
            // Returns null when the list is null or no entry matches; if several entries share a
            // locale, the first one wins.
            return VariantInfos?.FirstOrDefault(v => v.LanguageCode == locale);
        }

        /// <summary>
        /// Replaces the entry with the same LanguageCode in place, keeping its index, or appends
        /// the entry if no such locale exists yet.
        /// </summary>
        public void SetVariantInfo(VariantInfo info)
        {
            if (VariantInfos == null)
            {
                VariantInfos = new List<VariantInfo>();
            }

            var index = VariantInfos.FindIndex(v => v.LanguageCode == info.LanguageCode);
            if (index >= 0)
            {
                VariantInfos[index] = info;
                return;
            }
            else
            {
                VariantInfos.Add(info);
            }
        }
    }
}
