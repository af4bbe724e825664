/*
 * Serializes an object through the type template named after its runtime type, using the config
 * text given or, when that is null, the default template resource.
 */
using Pelberia.Media.Formats.Common;
using System;
using System.Collections.Generic;

namespace Pelberia.Media.Formats.Common
{
    public class TemplatedTextSerializer : TemplatedSerializerBase
    {
        public TemplatedTextSerializer(string templatesConfig, Dictionary<Type, Func<object, string>> customFormatters = null)
            : base(templatesConfig, "Pelberia.Media.Formats.HLS.DefaultTemplates.HLSDefaultSerializationTemplates.txt", customFormatters)
        {
        }

        // Serialize an object
        public string Serialize(object obj)
        {
            return ApplyTemplate(obj, null);
        }
    }
}
