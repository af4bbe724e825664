/*
 * Exposes a PropertyBag for types that carry a property collection.
 */
namespace Pelberia.Client;

public interface IPropertyBagProvider
{
    PropertyBag Properties { get; }
}
