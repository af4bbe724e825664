/*
 * Names four cases for how or when a window is shown.
 */
namespace Pelberia.Editor.View.Abstraction
{ 
    public enum WindowShowType
    {
        BeforeShow,
        AfterShow,
        Normal,
        Dialog
    };
}
