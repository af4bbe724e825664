/*
 * Holds an obsolete InitHack entry point whose body is empty.
 */
namespace Pelberia.Controls
{
    public static class PopupChildrenReuseHack
    {
        [System.Obsolete(@"Shouldn't be needed")]
        public static void InitHack()
        {
        }
    }
}
