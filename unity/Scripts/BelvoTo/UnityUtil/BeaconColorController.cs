using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>Colours a beacon: every renderer under it takes the colour.</summary>
    public class BeaconColorController : MonoBehaviour
    {
        public Color Color { get; private set; } = Color.white;

        public void SetColor(Color color)
        {
            Color = color;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                if (renderer.material != null) renderer.material.color = color;
            }
        }
    }
}
