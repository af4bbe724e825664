using System.Collections.Generic;

namespace Pelberia.Editor.Services.Interfaces
{
    public interface ISettings
    {
        /// <summary>
        /// Tries to get a value from the settings.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool TryGetValue<T>(string key, out T? value);

        /// <summary>
        /// Adds or updates a given key with its value.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        void Set(string key, object value);

        /// <summary>
        /// Removes the key from values
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool Remove(string key);

        /// <summary>
        /// Gets all the keys from the settings file.
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetKeys();
    }
}
