/*
 * Supplies untyped logo objects for three places in the user interface.
 */
namespace Pelberia.Themes;

public interface ILogoProvider
{
    object WindowHeaderLogo { get; }

    object VideoPlayerLogo { get; }

    object AboutDialogLogo { get; }
}
