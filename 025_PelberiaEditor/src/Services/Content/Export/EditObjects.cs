/*
 * Describes files in an export package by relative path and MD5 value, with subtypes tagged by
 * TypeKey. AssetConverter gives its JSON base converter a key resolver built over this assembly's
 * types.
 */
using Newtonsoft.Json;
using Pelberia.Client.Serialization;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Content.Export
{
    public class AssetFile
    {
        public string RelativePath { get; set; }
        public string Md5 { get; set; }
    }

    [TypeKey(TypeKey = "MediaFile")]
    public class MediaFile : AssetFile
    {
        /// <summary>
        /// Holds the item's MediaContentType as an int.
        /// </summary>
        public int ContentType { get; set; }
    }

    [TypeKey(TypeKey = "TextOverlayImage")]
    public class TextOverlayImage : AssetFile
    {
    }

    public class AssetConverter : Pelberia.Client.Serialization.JsonCreationConverter<AssetFile>
    {
        public AssetConverter(JsonSerializerSettings settings) : base(new TypeByTypeKeyResolver<AssetFile>([typeof(AssetConverter).Assembly]), settings)
        {
        }
    }
}
