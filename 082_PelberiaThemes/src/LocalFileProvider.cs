/*
 * Loads themes from a JSON file whose root is an array of Theme objects, reading the file fully on
 * each LoadAll call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Pelberia.Themes
{
    public class LocalFileProvider : IThemeProvider
    {
        /// <summary>
        /// A relative default name resolves against the current working directory.
        /// </summary>
        public LocalFileProvider(string fileName = "Themes.json")
        {
            Path = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }

        public string Path { get; private set; }

        public IEnumerable<Theme> LoadAll()
        {
            return JsonConvert.DeserializeObject<Theme[]>(File.ReadAllText(Path));
        }
    }
}
