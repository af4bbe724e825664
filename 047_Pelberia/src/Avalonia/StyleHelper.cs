/*
 * Adds each given setter, in enumeration order, to the style's setters without clearing those
 * already present.
 */
using Avalonia.Styling;
using System.Collections.Generic;

namespace Avalonia
{
    public static class StyleHelper
    {
        public static void SetSetters(this Style style, IEnumerable<SetterBase> setters)
        {
            foreach (var s in setters)
            {
                style.Setters.Add(s);
            }
        }
    }
}
