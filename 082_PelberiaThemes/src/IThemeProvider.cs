/*
 * Source that yields every available Theme; LocalFileProvider reads them from JSON.
 */
using System.Collections.Generic;

namespace Pelberia.Themes
{
    public interface IThemeProvider
    {
        IEnumerable<Theme> LoadAll();
    }
}
