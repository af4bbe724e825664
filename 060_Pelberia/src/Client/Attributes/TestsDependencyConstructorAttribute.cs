/*
 * Declares an empty marker attribute with no properties and no usage restrictions.
 */
namespace Pelberia.Client.Attributes;

public class TestsDependencyConstructorAttribute : Attribute
{
}
