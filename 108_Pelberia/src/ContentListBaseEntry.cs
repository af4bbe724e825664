/*
 * Empty AbstractListEntry subclass that the content list entries derive from.
 */
using Pelberia.Common.ContentSystem;

public class ContentListBaseEntry : AbstractListEntry
{
    // Intentionally Empty
}
