using BelvoTo.Utilities;
using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>Hands out colours that tell users' marks apart: the palette in turn, starting over once it is used up.</summary>
    public class MultiplayerColorManager : MonoSingleton<MultiplayerColorManager>
    {
        [SerializeField] private Color[] _palette =
        {
            new Color32(40, 98, 255, 255),
            new Color32(255, 92, 76, 255),
            new Color32(60, 190, 110, 255),
            new Color32(255, 190, 40, 255),
            new Color32(150, 120, 255, 255),
            new Color32(230, 60, 200, 255),
            new Color32(40, 200, 220, 255),
            new Color32(255, 140, 40, 255),
        };

        private int _next;

        public Color GetUniqueColor()
        {
            Color color = _palette[_next % _palette.Length];
            _next++;
            return color;
        }
    }
}
