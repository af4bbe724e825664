using BelvoTo.Utilities;
using UnityEngine;

namespace BelvoTo.DrawingSynchronization
{
    /// <summary>Spawns the drawings users make into the session, over the content spawner.</summary>
    public class DrawingSpawner : MonoBehaviour
    {
        public ContentNetworkSpawner ContentNetworkSpawner { get; private set; }

        public void Init(ContentNetworkSpawner contentNetworkSpawner)
        {
            ContentNetworkSpawner = contentNetworkSpawner;
        }
    }
}
