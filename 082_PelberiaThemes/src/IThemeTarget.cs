/*
 * Receiver that is handed a Theme to apply through Accept.
 */
namespace Pelberia.Themes
{
    public interface IThemeTarget
    {
        void Accept(Theme theme);
    }
}
