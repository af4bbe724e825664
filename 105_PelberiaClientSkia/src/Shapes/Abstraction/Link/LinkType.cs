/*
 * Six kinds of link, chosen through a link configuration's LinkType property.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction.Link;

public enum LinkType
{
    Activation,
    Deactivation,
    Exclusive,
    Scraper,
    Split,
    Meaning
}
