/*
 * Attribute carrying a model type id string, exposed through ModelTypeId.
 */
namespace Pelberia.Client.Controls.Skia.ViewModels.Serialization;

public class TextOverlayTypeIdAttribute(string modelTypeId) : Attribute
{
    public string ModelTypeId { get; } = modelTypeId;
}
