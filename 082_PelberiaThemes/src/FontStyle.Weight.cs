/*
 * Weight options carried by each FontStyle entry of a theme.
 */
namespace Pelberia.Themes;

public enum FontWeight
{
    Regular,

    Bold,

    Thin
}
