/*
 * Two tagging switches, where None turns both off and All turns both on.
 */
namespace Pelberia.Data.Composition.Configuration;

public record TaggingFlags(bool EventTags, bool Templates)
{
    public static TaggingFlags None => new(false, false);
    public static TaggingFlags All => new(true, true);
}
