using System;
using UnityEngine;

/// <summary>
/// Interface for the network object mapper, used to map network object keys to game objects (prefabs or any other game object).
/// </summary>
public interface INetworkObjectMapper
{
    /// <summary>
    /// Maps a network key to a corresponding game object and notifies the result via a callback.
    /// </summary>
    /// <param name="key">The unique network key identifying an object.</param>
    /// <param name="onObjectFound">Callback invoked with the key and the corresponding GameObject (or null if not found).</param>
    void MapToObject(string key, Action<string, GameObject> onObjectFound);
}
